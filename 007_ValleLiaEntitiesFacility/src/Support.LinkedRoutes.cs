/*
 * Handles the linkage between a support and the routes (pipes) it carries, and keeps the support's
 * band parameters in step. The support's linkage items whose names start with
 * SupportRouteEntityLinkageName are read to get per-route interpolators, U-bolt points and linked
 * route entities. Points are projected onto the support route primitive, and the support's
 * rectangle comes from that primitive and the bounding box. A hanging-band axis edit moves
 * BasePoint and rewrites parameters Z, ④ and ⑤. GetLinkedRouteEntitiesReplaced gathers
 * neighbouring routes, asks CanLinkRouteEntities which can link, can refit the base point, then
 * maps each old route ID to a new one.
 */
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 支持構造物
    /// </summary>
    public partial class Support : SteelParts, IModifyOnAxis, IModifyOnPlane, IModifyRectangleEdge, IMeasure, ISupport
    {
        /// <summary>
        /// Ｚ方向（垂直方向の摺動バンド）
        /// パラメータＺ(Ｚ方向）
        /// パラメータ①(Ｚの上限）
        /// パラメータ②(中間部から次の頂部(下限)までの間隔）
        /// パラメータ③(中間部から次の底部(上限)までの間隔）
        /// パラメータ④(中間部を含む頂部の管本数）
        /// パラメータ⑤(中間部を含む底部の管本数）
        /// 
        /// パラメータで可動ブロックを移動させるのではなくベースポイントを移動させる処理に変更　2019.4.10
        /// 
        /// </summary>
        private void ModifyOnAxisForHangingBandWithSteadyRestBasePointSide(ModifyOnAxisArg arg, PartsID partsID)
        {
            // All four are read before anything is written, so the clamping below works on the
            // values stored before this call.
            double parameter1 = GetParameterDouble("パラメータ①");
            double parameterZ = GetParameterDouble("パラメータＺ");
            double parameter2 = GetParameterDouble("パラメータ②");
            double parameter3 = GetParameterDouble("パラメータ③");

            // arg.Value is the requested change of Z, so the new Z is the old Z plus it; for
            // example Z=100 and arg=-30 give maxValue 70.
            double baseValue = arg.Value;
            double maxValue = baseValue + parameterZ;

            // comparativeValue is the larger of ② and ③; on a tie ② is taken, which is the same
            // value.
            double comparativeValue;
            if (parameter2 < parameter3)
                comparativeValue = parameter3;
            else
                comparativeValue = parameter2;

            // minValue ends as the largest of ①, ② and ③; for example ①=50, ②=40, ③=60 gives 60.
            double minValue = comparativeValue;
            if (comparativeValue < parameter1)
                minValue = parameter1;

            double argValue = baseValue;
            // When the new Z reaches or passes the floor, Z is pinned to the floor and the shift
            // is cut to what was available: Z=100, min=60, arg=-50 gives maxValue 50 < 60, so
            // maxValue=60 and argValue=-(100-60)=-40.
            if (maxValue < minValue || Calc.IsNearValue(maxValue, minValue))
            {
                maxValue = minValue;
                argValue = -(parameterZ - minValue);
            }

            // The rounded value is what gets stored, and it is read back as count below, so the
            // pipe counts use the rounded Z.
            maxValue = Calc.Round(maxValue, 2);
            SetParameter("パラメータＺ", maxValue.ToString());

            // The base point moves against Normal*argValue; with argValue -40 it moves 40 units
            // along Normal.
            Point vector = Normal * argValue;
            Point nextBasePoint = BasePoint - vector;
            BasePoint = nextBasePoint;

            // ④ and ⑤ are read after Z has been written, and ② and ③ are read again, so the second
            // half sees the updated Z.
            double parameter4 = GetParameterDouble("パラメータ④");
            double parameter5 = GetParameterDouble("パラメータ⑤");

            double parameter22 = GetParameterDouble("パラメータ②");
            double parameter33 = GetParameterDouble("パラメータ③");
            double count = GetParameterDouble("パラメータＺ");

            // These six selections pair the larger interval with a count parameter: when ② > ③ the
            // upper side uses ② with ④ and the lower side uses ③ with ⑤; otherwise, ties included,
            // the upper side uses ③ with ⑤ and the lower side uses ② with ④.
            double upperCount;
            if (parameter22 > parameter33)
                upperCount = parameter22;
            else
                upperCount = parameter33;

            string upperCountParam;
            if (parameter22 > parameter33)
                upperCountParam = "パラメータ④";
            else
                upperCountParam = "パラメータ⑤";

            double lowerCount;
            if (parameter22 > parameter33)
                lowerCount = parameter33;
            else
                lowerCount = parameter22;

            string lowerCountParam;
            if (parameter22 > parameter33)
                lowerCountParam = "パラメータ⑤";
            else
                lowerCountParam = "パラメータ④";

            double upperPipeCount;
            if (parameter22 > parameter33)
                upperPipeCount = parameter4;
            else
                upperPipeCount = parameter5;

            double lowerPipeCount;
            if (parameter22 > parameter33)
                lowerPipeCount = parameter5;
            else
                lowerPipeCount = parameter4;

            double pitch = GetParameterDouble("パラメータ⑪");
            // ⑥ is the base pipe count that is subtracted from each side's count and added back to
            // each new value.
            double baseShadingPipeCount = GetParameterDouble("パラメータ⑥");

            // 上部

            double heightUpper = count - upperCount;
            // addCountUpper is the count above the base per unit of height. At 1 or more the count
            // becomes height+base, between 0.5 and 1 the parameter is left as it is, and at 0.5 or
            // less it becomes half the height plus base. Example: count=60, upperCount=40, count
            // param=30, ⑥=10 give height 20 and add 1.0, so 30 is stored.
            double addCountUpper = (upperPipeCount - baseShadingPipeCount) / heightUpper;
            if (!(addCountUpper < 0.5) && !Calc.IsNearValue(addCountUpper, 0.5))
            {
                if (addCountUpper > 1.0 || Calc.IsNearValue(addCountUpper, 1.0))
                {
                    double upper = heightUpper + baseShadingPipeCount;
                    // A result at or below zero is replaced by 0.001 so the stored count stays
                    // positive.
                    if (Calc.IsNearZero(upper) || upper < 0)
                        upper = 0.001;

                    upper = Calc.Round(upper, 2);
                    SetParameter(upperCountParam, upper.ToString());
                }
            }
            else
            {   // 0.5未満では1つ追加する

                // Example: height 20 and base 10 give 20*0.5+10 = 20.
                double heightMid = heightUpper * 0.5 + baseShadingPipeCount;
                if (Calc.IsNearZero(heightMid) || heightMid < 0)
                    heightMid = 0.001;

                heightMid = Calc.Round(heightMid, 2);
                SetParameter(upperCountParam, heightMid.ToString());
            }

            // 下部

            double heightLower = count - lowerCount;
            // Mirrors the upper side using lowerCount, lowerPipeCount and lowerCountParam, with
            // the same three bands and the same 0.001 floor.
            double addCountLower = (lowerPipeCount - baseShadingPipeCount) / heightLower;
            if (!(addCountLower < 0.5) && !Calc.IsNearValue(addCountLower, 0.5))
            {
                if (addCountLower > 1.0 || Calc.IsNearValue(addCountLower, 1.0))
                {
                    double lower = heightLower + baseShadingPipeCount;
                    if (Calc.IsNearZero(lower) || lower < 0)
                        lower = 0.001;

                    lower = Calc.Round(lower, 2);
                    SetParameter(lowerCountParam, lower.ToString());
                }
            }
            else
            {   // 0.5未満では1つ追加する

                double heightMid = heightLower * 0.5 + baseShadingPipeCount;
                if (Calc.IsNearZero(heightMid) || heightMid < 0)
                    heightMid = 0.001;

                heightMid = Calc.Round(heightMid, 2);
                SetParameter(lowerCountParam, heightMid.ToString());
            }

            // GC.KeepAlive keeps this instance reachable until this point; the same call guards
            // the exits of the other methods here.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 支持経路のインタポレーターを取得
        /// </summary>
        public bool TryGetSupportLinkRouteInterpolator(uint routeID, ref double interpolator)
        {
            // Only a link whose name has the route-linkage prefix, whose ID equals routeID and
            // whose Parameter1 is non-empty is used, and the first such link wins.
            foreach (var link in GetLinkageItems())
            {
                if (!link.Name.StartsWith(SupportRouteEntityLinkageName))
                    continue;

                if (link.ID != routeID)
                    continue;

                if(string.IsNullOrEmpty(link.Parameter1))
                    continue;

                // Parameter1 is converted with GetParameterBracketToDouble at index 0, the same
                // conversion used for U-bolt positions below.
                interpolator = StringConvert.GetParameterBracketToDouble(link.Parameter1, 0);
                GC.KeepAlive(this);
                return true;
            }

            // With no match the ref value is reset to 0, so callers must check the return value
            // rather than rely on what they passed in.
            interpolator = 0;
            return false;
        }

        /// <summary>
        /// 支持経路上の座標値を取得（Ｚはベースポイントの値になる）
        /// </summary>
        internal static bool TryGetSupportRoutePoint(XYZAxisAndSize supportRoutePrimitive, Point s, Point e, bool ignoreYRange, ref Point point)
        {
            // 支持構造物に対応する支持経路を探索して、経路の線分に投影図の始点を配置

            Matrix matrix = Matrix.ToPlane(supportRoutePrimitive.ZVector, supportRoutePrimitive.XVector);

            // Everything is moved into the route primitive's plane (Z normal, X axis) so that
            // XY-only line operations can be used; the result is brought back with the inverse at
            // the end.
            Point sbp = supportRoutePrimitive.BasePoint * matrix;

            var dzv = supportRoutePrimitive.ZVector * matrix;
            var dxv = supportRoutePrimitive.XVector * matrix;
            // dyv, the route's Y direction in plane space, is used both for the crossing line and
            // for the Y range check.
            var dyv = supportRoutePrimitive.YVector * matrix;

            // s and e form the line whose XY crossing with the route is wanted; the entity
            // overload passes a route line's endpoints here.
            var ms = s * matrix;   // 支持構造物ベースポイント
            var ne = e * matrix;   // 支持構造物法線ベクトルとの交点を操作

            // 交点を取得

            Point cross = default;

            // sbp to sbp2 is a line through the route base point along its Y direction; if it has
            // no XY crossing with ms–ne the method fails.
            var sbp2 = sbp + dyv;
            if (Line.GetCrossPointXY(ms, ne, sbp, sbp2, ref cross) == false)
                return false;

            // 支持経路の線上か

            Point project = Line.ProjectXY(ms, ne, cross);
            // The crossing is projected onto ms–ne and must lie on that segment in XY, otherwise
            // the method returns false.
            if (Line.IsOnLineXY(ms, ne, project) == false)
                return false;

            // 支持経路のY範囲（支持経路の中心を基準とする）

            if (ignoreYRange == false)
            {
                // The allowed range runs from sbp minus half of YSize along Y to sbp plus half;
                // YSize 200 allows ±100 around the route centre.
                var sizeXV = dyv * (supportRoutePrimitive.YSize * 0.5);
                var end = sbp + sizeXV;

                var sizeXV2 = dyv * (supportRoutePrimitive.YSize * 0.5);
                var s2 = sbp - sizeXV2;

                if (Line.IsOnLineXY(s2, end, project) == false)
                    return false;
            }

            var inv = matrix.Inverse();
            // The projected point is turned back into world coordinates with the inverse of the
            // plane matrix before it is returned.
            var p = project * inv;

            point = p;
            return true;
        }

        /// <summary>
        /// 支持経路上の座標値を取得（Ｚはベースポイントの値になる）
        /// </summary>
        internal bool TryGetSupportRoutePoint(Point s, Point e, bool ignoreYRange, ref Point point)
        {
            // Without a support route primitive nothing can be projected, so the method returns
            // false.
            var supportRoutePrimitive = GetSupportRoutePrimitive();   // このタイミングでは支持経路を紐づけしていない
            if (supportRoutePrimitive == null)
                return false;

            var ret = TryGetSupportRoutePoint(supportRoutePrimitive, s, e, ignoreYRange, ref point);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 支持経路上の座標値を取得（Ｚはベースポイントの値になる）
        /// </summary>
        internal bool TryGetSupportRoutePoint(DbEntity entity, bool ignoreYRange, ref Point point)
        {

            // Only a FacilityEntity whose container node is a route is accepted; a null container
            // or a non-route node returns false.
            if (!(entity is FacilityEntity route))
                return false;

            var cn = route.GetContainer();
            
            if (cn == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            var routeNode = cn.GetNode(route.ID);
            if (!routeNode.IsRoute())
            {
                GC.KeepAlive(this);
                return false;
            }


            // The route node's movement line supplies the s and e that are projected onto this
            // support's route primitive.
            var routeRoute = routeNode.Movement.GetLine();

            var ret = TryGetSupportRoutePoint(routeRoute.S, routeRoute.E, ignoreYRange, ref point);

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 支持経路上の座標値を取得（Ｚはベースポイントの値になる）
        /// </summary>
        public bool TryGetSupportRoutePoint(DbEntity entity, ref Point point)
        {
            // This public overload always applies the Y range check.
            return TryGetSupportRoutePoint(entity, false, ref point);
        }

        /// <summary>
        /// 支持彫刻やトラックバーの寄りパーツのパラメトリック寸法を更新
        /// </summary>
        private void SetParametricSizeToSteelPrimitive(Primitive primitive)
        {
            // A primitive of any type other than these six steel types is left untouched.
            if (typeof(SteelOfLType).IsInstanceOfType(primitive) == false &&
                typeof(SteelOfCType).IsInstanceOfType(primitive) == false &&
                typeof(SteelOfHType).IsInstanceOfType(primitive) == false &&
                typeof(SteelOfLipType).IsInstanceOfType(primitive) == false &&
                typeof(SteelOfDactorType).IsInstanceOfType(primitive) == false &&
                typeof(SteelBracket).IsInstanceOfType(primitive) == false)
            {
                GC.KeepAlive(this);
                return;
            }

            // All sizes are scaled by PartsScale. ⑮ and ⑯ are heights and are used only for
            // SteelBracket; ⑱ becomes thickness A and ⑰ thickness B.
            double scale = PartsScale;

            double heightA = GetParameterDouble("パラメータ⑮") * scale;
            double heightB = GetParameterDouble("パラメータ⑯") * scale;

            double thicknessA = GetParameterDouble("パラメータ⑱") * scale;
            double thicknessB = GetParameterDouble("パラメータ⑰") * scale;

            // L, C and H types get both thicknesses; the lip and Dactor types get B as HeightLip
            // and A as Thickness; the bracket gets all four sizes. HaveBrokenLine is copied in
            // every branch.
            if (typeof(SteelOfLType).IsInstanceOfType(primitive))
            {
                var p = (SteelOfLType)primitive;
                p.ThicknessA = thicknessA;
                p.ThicknessB = thicknessB;
                p.HaveBrokenLine = HaveBrokenLine;
            }
            else
            if (typeof(SteelOfCType).IsInstanceOfType(primitive))
            {
                var p = (SteelOfCType)primitive;
                p.ThicknessA = thicknessA;
                p.ThicknessB = thicknessB;
                p.HaveBrokenLine = HaveBrokenLine;
            }
            else
            if (typeof(SteelOfHType).IsInstanceOfType(primitive))
            {
                var p = (SteelOfHType)primitive;
                p.ThicknessA = thicknessA;
                p.ThicknessB = thicknessB;
                p.HaveBrokenLine = HaveBrokenLine;
            }
            else
            if (typeof(SteelOfLipType).IsInstanceOfType(primitive))
            {
                var p = (SteelOfLipType)primitive;
                p.HeightLip = thicknessB;
                p.Thickness = thicknessA;
                p.HaveBrokenLine = HaveBrokenLine;
            }
            else
            if (typeof(SteelBracket).IsInstanceOfType(primitive))
            {
                var p = (SteelBracket)primitive;
                p.SteelHeightA = heightA;
                p.SteelHeightB = heightB;
                p.SteelThicknessA = thicknessA;
                p.SteelThicknessB = thicknessB;
                p.HaveBrokenLine = HaveBrokenLine;
            }
            else
            if (typeof(SteelOfDactorType).IsInstanceOfType(primitive))
            {
                var p = (SteelOfDactorType)primitive;
                p.HeightLip = thicknessB;
                p.Thickness = thicknessA;
                p.HaveBrokenLine = HaveBrokenLine;
            }
        }

        /// <summary>
        /// 支持に紐づく経路の中で、対象経路と同一のベクトルを持つ経路を返す
        /// </summary>
        private DbEntities GetEntitiesOfSameVector(
            DbEntities entities,
            uint mainRouteID,
            ref Matrix fitMatrix)
        {
            // fitMatrix starts as identity and only changes in the non-vertical branch, when a
            // route is found that is not parallel in XY.
            fitMatrix = Matrix.Identity;

            var alignment = SupportAlignmentType.Center;
            var supportRoutePrimitive = GetSupportRoutePrimitive(ref alignment);
            // Without a support route primitive an empty set is returned and fitMatrix stays
            // identity.
            if (supportRoutePrimitive == null)
                return new DbEntities();

            // 経路にお伺いを立てる

            List<FacilityEntity> routes = new List<FacilityEntity>();
            // The main route is inserted at the front so that routes[0] is it when present;
            // otherwise routes[0] is the first other route.
            foreach (var entity in entities)
            {
                if (entity is FacilityEntity fe && fe.IsRoute())
                {
                    if (fe.ID == mainRouteID)
                        routes.Insert(0, fe);
                    else
                        routes.Add(fe);
                }
                else
                    continue;
            }

            if (routes.Count == 0)
            {
                GC.KeepAlive(this);
                return new DbEntities();
            }

            DbEntities results = new DbEntities();

            // ここでこの支持に紐づく配管（経路）の寸法をチェックして同一方向のもののみを取得

            double rotateAngle = 0;
            var supportRight = supportRoutePrimitive.XVector;

            // For a vertical support, a route is kept when its vector is parallel in 3D to the
            // support's X vector.
            if (IsSupportForVerticalRoute)
            {   // 垂直配管のみ

                foreach (var route in routes)
                {
                    var pipeRight = route.Vector;
                    if (supportRight.IsParallel(pipeRight))
                        results.Add(route);
                }
            }
            else
            {   // 垂直以外の配管をチェック

                // For any other support, the reference direction is routes[0].Vector, normally the
                // main route.
                var pipeRight = routes[0].Vector;

                bool isDetermined = false;
                foreach (var route in routes)
                {
                    var wr = route.Vector;

                    // Only the first route that is not parallel in XY to supportRight sets
                    // fitMatrix; isDetermined makes later ones skip it, and supportRight is
                    // rotated once.
                    if (supportRight.IsParallelXY(wr) == false)
                    {   // 平行で無ければ固定式に依って方向を確定する
                        if (isDetermined)
                            continue;

                        // A perpendicular route gives a 90° rotation about Z.
                        if (Point.IsVertical(supportRoutePrimitive.XVector, wr))
                        {
                            fitMatrix = Matrix.RotationZ(90.0);
                        }
                        else
                        {
                            // When Point.Valvavan of the two vectors is negative, wr is reversed
                            // before the angle is measured.
                            if (Point.Valvavan(supportRoutePrimitive.XVector, wr) < 0)
                                wr.Reverse();

                            double angle = supportRight.AngleXY(wr);

                            // A route to the right rotates by minus the angle and one to the left
                            // by plus the angle; a 30° angle on the right gives RotationZ(-30).
                            if (supportRight.IsRightVectorXY(wr))
                            {   // 右にある

                                rotateAngle = angle;
                                var temp = Matrix.RotationZ(-rotateAngle);
                                fitMatrix = temp;
                            }
                            else
                            {   // 左にある

                                rotateAngle = angle;
                                var temp = Matrix.RotationZ(rotateAngle);
                                fitMatrix = temp;
                            }
                        }

                        supportRight *= fitMatrix;
                        isDetermined = true;
                    }

                    // Membership is tested only against pipeRight with route.Vector, so the
                    // rotation above affects fitMatrix and supportRight but not which routes are
                    // returned.
                    if(Point.IsParallel(route.Vector, pipeRight))
                        results.Add(route);

                }

            }

            GC.KeepAlive(this);
            return results;
        }

        /// <summary>
        /// リンクされた経路と、地つぎ式トラックバーと地ツギ式Ｕボルトの中央との距離
        /// </summary>
        public Dictionary<uint, Point> GetLinkedRouteToUBoltPoints()
        {
            // When the support is not linked with a U-bolt, an empty dictionary is returned.
            Dictionary<uint, Point> dic = new Dictionary<uint, Point>();
            if (!IsLinkWithUbolt)
                return dic;

            foreach (var link in GetLinkageItems())
            {
                if (!link.Name.StartsWith(SupportRouteEntityLinkageName))
                    continue;

                // Only links that resolve to a Pipe are used; the link's Parameter1 value is
                // passed to GetBasePointToUBolt, and a link whose lookup fails is skipped.
                Pipe route = FindEntity(link.ID) as Pipe;
                if (route == null)
                    continue;

                var orgUBoltPos = new Point();
                if (!route.GetBasePointToUBolt(StringConvert.GetParameterBracketToDouble(link.Parameter1, 0), ref orgUBoltPos))
                    continue;

                // Dictionary.Add throws if two route links share the same ID.
                dic.Add(link.ID, orgUBoltPos);
            }

            GC.KeepAlive(this);
            return dic;
        }

        /// <summary>
        /// 支持の矩形一覧を取得
        /// </summary>
        /// <param name="heightToGetBoundingBox">高さがNearZero(0)のときにバウンディングボックスから高さを取得するとき true</param>
        public Rectangle GetSupportRectangle(bool heightToGetBoundingBox)
        {
            // When there is no route primitive, a default Rectangle is returned.
            Rectangle result = new Rectangle();

            var alignment = SupportAlignmentType.Center;
            var supportRoutePrimitive = GetSupportRoutePrimitive(ref alignment);
            if (supportRoutePrimitive == null)
                return result;

            result.Center = supportRoutePrimitive.BasePoint;
            result.Normal = supportRoutePrimitive.ZVector;
            result.Vector = supportRoutePrimitive.XVector;
            result.Height = supportRoutePrimitive.YSize;

            // Width is the bounding-box size along the support X: Depth if the box normal is
            // parallel to X, Height if the box Y is parallel, otherwise Width.
            var box = GetBoundingBox();

            // 取得に失敗する場合ある

            if (box.Normal.IsParallel(supportRoutePrimitive.XVector))
            {
                result.Width = box.Depth;
            }
            else
            {
                var boundingY = box.YVector;
                if (boundingY.IsParallel(supportRoutePrimitive.XVector))
                {   // バウンディングは横になっているケース

                    result.Width = box.Height;
                }
                else
                {
                    result.Width = box.Width;
                }
            }

            // Height is taken from the box only when the caller asks for it and YSize is near
            // zero, using the same choice against the route Y vector.
            if (heightToGetBoundingBox && Calc.IsNearZero(result.Height))
            {
                if (box.Normal.IsParallel(supportRoutePrimitive.YVector))
                {
                    result.Height = box.Depth;
                }
                else
                {
                    var vy = box.YVector;
                    if (vy.IsParallel(supportRoutePrimitive.YVector))
                    {   // バウンディングは横になっているケース

                        result.Height = box.Height;
                    }
                    else
                    {
                        result.Height = box.Width;
                    }
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 支持の矩形一覧を取得
        /// </summary>
        public Rectangle GetSupportRectangle()
        {
            // This overload never falls back to the bounding box for height.
            return GetSupportRectangle(false);
        }

        /// <summary>
        /// 紐づける配管に対し、ウレタン仕様のＵボルトが紐づいているか一覧取得
        /// </summary>
        /// <returns>Key routeID Value Unitorethane</returns>
        private Dictionary<uint, bool> GetLinkedFitInslationFlagsForUrethane()
        {
            // Each linked route starts as false, so every linked route has an entry even when it
            // has no U-bolt.
            Dictionary<uint, bool> results = new Dictionary<uint, bool>();

            var entities = GetLinkedRouteEntities();
            foreach (DbEntity entity in entities)
                results[entity.ID] = false;

            var linkList = GetLinkedList();

            // With no linked list, every route keeps false.
            if (linkList == null)
                return results;

            foreach (var linkedID in linkList)
            {
                // A U-bolt counts only if it links back to this support, its route is one of the
                // linked routes, and its part ID is the urethane kind.
                var ub = FindEntity(linkedID) as UBolt;
                if (ub == null)
                    continue;

                if (ub.GetLinkedSupportID() != ID)
                    continue;

                var routeID = ub.GetLinkedRouteID();

                if (!entities.Contains(routeID))
                    continue;

                if (!ub.PartsID.IsUBoltUrethane())
                    continue;

                results[routeID] = true;
            }

            GC.KeepAlive(this);
            return results;
        }

        /// <summary>
        /// 紐づける配管を取得
        /// </summary>
        public DbEntities GetLinkedRouteEntities()
        {
            // Collects the entities behind route-prefixed links that are FacilityEntity routes;
            // links to anything else are skipped.
            var entities = new DbEntities();

            foreach (var link in GetLinkageItems())
            {
                if (!link.Name.StartsWith(SupportRouteEntityLinkageName))
                    continue;

                if (!(FindEntity(link.ID) is FacilityEntity entity))
                    continue;

                if (entity.IsRoute())
                {
                    entities.Add(entity);
                    continue;
                }
            }

            GC.KeepAlive(this);
            return entities;
        }
        
        /// <summary>
        /// 周辺に配管があるか
        /// </summary>
        /// <param name="replaceInfo">置換前のエンティティID（key） 置き換え後のエンティイID（Value 検出されなかった場合は0が入っている）</param>
        /// <param name="linkRouteDistanceAndYDots">既存リンク状態に於ける経路までの距離とスケール足場の（底部）Y座標との距離</param>
        private DbEntities GetLinkedRouteEntitiesReplaced(
            ref Dictionary<uint, uint> replaceInfo,
            ref Dictionary<uint, Tuple<double, double>> linkRouteDistanceAndYDots,
            bool isFit,
            Dictionary<uint, bool> fitInslationFlagsForUrethane)
        {
            // replaceInfo is always replaced with a new dictionary, whatever the caller passed in.
            replaceInfo = new Dictionary<uint, uint>();  // 新しい配管に置き換えるので入れ替え情報を保持

            DbEntities results = new DbEntities();

            Dictionary<uint, DbEntities> dataSource = new Dictionary<uint, DbEntities>();  // 置き換え情報

            // For each linked route, its parallel and branching neighbours become candidates;
            // dataSource maps the original ID to its neighbours, and results holds them all.
            var orgRouteEntities = GetLinkedRouteEntities();
            foreach (FacilityEntity orgRoute in orgRouteEntities)
            {
                foreach (var routeNode in orgRoute.GetContainerNode().GetNodes_ParallelNodeWithBranchingNode())
                {
                    var re = FindEntity(routeNode.ID);
                    if (!(re is FacilityEntity route))
                        continue;

                    if (!route.IsRoute())
                            continue;

                    DbEntities dbEntities = null;
                    if (dataSource.TryGetValue(orgRoute.ID, out dbEntities) == false)
                    {
                        dbEntities = new DbEntities();
                        dataSource[orgRoute.ID] = dbEntities;
                    }

                    dbEntities.Add(route);
                    results.Add(route);
                }
            }

            DbEntities can = new DbEntities();
            Point direction = new Point();
            // Urethane flags are worked out here only when fitting and the caller passed none.
            Dictionary<uint, bool> useFitInslationFlagsForUrethane = fitInslationFlagsForUrethane;
            if (isFit && fitInslationFlagsForUrethane == null)
                useFitInslationFlagsForUrethane = GetLinkedFitInslationFlagsForUrethane();

            double minVectorYValvavan = 0, minDistance = 0;
            // CanLinkRouteEntities decides which candidates link and fills the distance table and
            // direction.
            var linkedRoutes = CanLinkRouteEntities(
                results,
                isFit,
                useFitInslationFlagsForUrethane,
                out linkRouteDistanceAndYDots,
                out direction,
                out minVectorYValvavan,
                out minDistance);

            // When fitting, the base point is aligned to the returned direction before the ID
            // mapping is built.
            if (isFit)
                FitSupportRouteBasePoint(direction);

            // An original route that still links maps to itself; otherwise it maps to the first of
            // its neighbours that links, or to 0. Example: route 5 not linked with neighbours [7,
            // 9] where only 9 links gives replaceInfo[5]=9.
            foreach (DbEntity orgRoute in orgRouteEntities)
            {
                var id = orgRoute.ID;

                if (!linkedRoutes.Contains(id))
                {
                    DbEntities dbe = null;
                    if (!dataSource.TryGetValue(id, out dbe))
                    {
                        replaceInfo[orgRoute.ID] = 0;
                        continue;
                    }
                    
                    uint newID = 0;
                    foreach (DbEntity d in dbe)
                    {
                        if (linkedRoutes.Contains(d.ID))
                        {
                            newID = d.ID;
                            break;
                        }
                    }

                    if (newID == 0)
                    {
                        replaceInfo[orgRoute.ID] = 0;
                        continue;
                    }

                    id = newID;
                }

                var ne = FindEntity(id);
                // If the chosen entity cannot be found, no entry is written for this original ID.
                if (ne == null)
                    continue;

                can.Add(ne);

                replaceInfo[orgRoute.ID] = id;
            }

            GC.KeepAlive(this);
            return can;
        }

        /// <summary>
        /// 周辺に配管があるか
        /// </summary>
        /// <param name="replaceInfo">置換前のエンティティID（key） 置き換え後のエンティイID（Value 検出されなかった場合は0が入っている）</param>
        /// <param name="linkRouteDistanceAndYDots">既存リンク状態に於ける経路までの距離とスケール足場の（底部）Y座標との距離</param>
        private DbEntities GetLinkedRouteEntitiesReplaced(ref Dictionary<uint, uint> replaceInfo, ref Dictionary<uint, Tuple<double, double>> linkRouteDistanceAndYDots)
        {
            // Runs without fitting and without urethane flags.
            return GetLinkedRouteEntitiesReplaced(ref replaceInfo, ref linkRouteDistanceAndYDots, false, null);
        }

        /// <summary>
        /// 周辺に配管があるか
        /// </summary>
        public DbEntities GetLinkedRouteEntitiesReplaced()
        {
            Dictionary<uint, Tuple<double, double>> temp;
            Dictionary<uint, uint> temp2 = null;
            temp = null;
            // Both out-tables are thrown away; only the replaced route entities are returned.
            return GetLinkedRouteEntitiesReplaced(ref temp2, ref temp);
        }
    }
}
