/*
 * Applies geometric edits to a pillar: scaling, mirroring, dimension changes from measured points,
 * handle drags along an axis, on a plane, by radius and by cut angle, plus a shape-equality test
 * and a viewport-settings copy. Each editing method calls Backup before changing any field, so the
 * prior state can be restored. The measure and angle edits read named points back through
 * GetParameter and Point.Parse, so their results depend on the field values at call time. Width
 * runs along Vector, Height along YVector and Depth along Normal, all measured about BasePoint.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Circle = ValleLia.Math.Circle;

namespace ValleLia.Entities.Architecture
{
    public partial class APillar : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyRadiusOfCircle, IModifyOnPlane, IModifyAngle, IRouteInfomation, IBaseFloorName, IBeamPenetrationAreaTarget
    {
        #region 公開メソッド（移動・回転・拡大縮小・反転）
        /// <summary>
        /// 拡大縮小
        /// </summary>
        /// <param name="arg">拡大縮小引数</param>
        public virtual void Scale(ScaleArg arg)
        {
            Backup();

            // Scaling is about arg.BasePoint: the point is shifted so the pivot is the origin,
            // multiplied, then shifted back. Example: basePoint x 10, pivot x 2, scale 2 gives
            // (10-2)*2+2 = 18.
            basePoint -= arg.BasePoint;

            basePoint *= arg.Scale;

            // Every length field is multiplied by the same factor; vector, normal and cutVector
            // are left as they are here.
            width *= arg.Scale;

            height *= arg.Scale;

            depth *= arg.Scale;

            offsetOfWidth *= arg.Scale;

            offsetOfHeight *= arg.Scale;

            webThickness *= arg.Scale;

            flangeThickness *= arg.Scale;

            thickness *= arg.Scale;

            basePoint += arg.BasePoint;

            // The manual envelope data gets the same argument so it keeps matching the scaled
            // body.
            ScaleManualEnvelopeData(arg);
        }

        /// <summary>
        /// 反転
        /// </summary>
        /// <param name="arg">反転引数</param>
        public virtual void Reverse(ReverseArg arg)
        {
            Backup();

            // Mirroring uses the same shift, transform and shift-back pattern as Scale, about
            // arg.BasePoint.
            basePoint -= arg.BasePoint;
            basePoint.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

            // vector gets an extra parameterless Reverse before the per-axis mirror; normal and
            // cutVector get only the per-axis mirror.
            vector.Reverse();

            vector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

            normal.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

            cutVector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

            basePoint += arg.BasePoint;

            // OffsetOfWidth changes sign on every mirror, whichever axes are chosen;
            // OffsetOfHeight is left unchanged.
            OffsetOfWidth = -OffsetOfWidth;

            ReverseManualEnvelopeData(arg);
        }
        #endregion

        #region 公開メソッド（プリミティブリスト作成）

        public virtual PrimitiveList CreatePrimitiveList()
        {
            // The full primitive list is built by passing null to GetPrimitives.
            return GetPrimitives(null);
        }

        #endregion

        #region 公開メソッド（寸法変更操作）

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool MeasureMove(MeasureArg arg)
        {
            // A move from a point to itself gives no distance, so it is rejected before any backup
            // is taken.
            if (arg.BasePointName == arg.MovePointName)
            {
                
                GC.KeepAlive(this);
		return false;
            }

            // Backup runs after the same-point check, so later failures, such as an unknown point
            // name, still leave a saved state behind.
            Backup();

            var basePointDefine = default(string);

            // GetParameter turns a point name into its text form; a false return ends the measure
            // with no change.
            if (GetParameter(arg.BasePointName, ref basePointDefine) == false)
            {
                
                GC.KeepAlive(this);
		return false;
            }

            // This local basePoint hides the field of the same name: it is the measured point, not
            // the pillar's base.
            var basePoint = Point.Parse(basePointDefine);

            var movePointDefine = default(string);

            if (GetParameter(arg.MovePointName, ref movePointDefine) == false)
            {
                
                GC.KeepAlive(this);
		return false;
            }

            var movePoint = Point.Parse(movePointDefine);

            // rect is the cross-section at BasePoint in the Vector/Normal frame; the XY cases edit
            // it and the Z case passes it to MeasureMoveDepth.
            var rect = new Rectangle();

            rect.Vector = Vector;

            rect.Normal = Normal;

            rect.Center = BasePoint;

            rect.Width = Width;

            rect.Height = Height;

            // When the base point is one of the cover points and a cover exists, rect is grown by
            // twice ResistCoverThickness to match the outer outline. Example: Width 500, thickness
            // 25 gives rect.Width 550.
            if (CheckMeasureResistCoverName(arg.BasePointName) == true)
            {
                if (resistCover == true)
                {
                    var offset = ResistCoverThickness * 2;

                    rect.Height = Height + offset;

                    var offset2 = ResistCoverThickness * 2;

                    rect.Width = Width + offset2;
                }
            }

            var vector = Vector;

            var normal = Normal;

            // GetAxisType sorts the move by direction: X and Y change the cross-section, Z changes
            // Depth, and any other result returns false.
            switch (arg.GetAxisType(normal, vector))
            {
                case MeasureArg.AxisTypes.AXIS_X:
                case MeasureArg.AxisTypes.AXIS_Y:
                    {
                        // A cylinder is edited as a circle of radius Width/2, and the new radius
                        // is doubled back into Width; Height is not touched.
                        if (Type == PillarType.Cylinder)
                        {
                            var circle = new Circle();

                            circle.Vector = Vector;

                            circle.Normal = Normal;
                            circle.Center = BasePoint;
                            circle.Radius = Width * 0.5;

                            if (arg.MeasureMoveCircle(ref circle, basePoint, movePoint) == false)
                            {
                                // This and the later false returns come after Backup, so a saved
                                // state exists even though nothing changed.
                                return false;
                            }

                            Width = circle.Radius * 2;

                            BasePoint = circle.Center;
                        }
                        else
                        {
                            // Both points must be on the same outline, both on the cover or both
                            // on the body, because rect carries the cover allowance only for cover
                            // points.
                            if (CheckMeasureResistCoverName(arg.BasePointName) != CheckMeasureResistCoverName(arg.MovePointName))
                            {
                                return false;
                            }

                            // Minimum sizes come from GetModifyWidthLimit and
                            // GetModifyHeightLimit; when a cover point is involved they are raised
                            // by twice the cover thickness, since rect then includes the cover.
                            var option = new MeasureMoveOption();
                            option.MinWidth = GetModifyWidthLimit();
                            option.MinHeight = GetModifyHeightLimit();

                            if (resistCover == true)
                            {
                                if (CheckMeasureResistCoverName(arg.BasePointName) == true || CheckMeasureResistCoverName(arg.MovePointName) == true)
                                {
                                    var offset = ResistCoverThickness * 2;
                                    option.MinWidth += offset;

                                    var offset2 = ResistCoverThickness * 2;
                                    option.MinHeight += offset2;
                                }
                            }

                            if (arg.MeasureMoveRectangle(ref rect, basePoint, movePoint, option) == false)
                            {
                                return false;
                            }

                            var w = rect.Width;
                            var h = rect.Height;

                            // The cover allowance added earlier is taken off again to get body
                            // sizes. Example: rect.Width 600 after the move, thickness 25, gives
                            // Width 550.
                            if (CheckMeasureResistCoverName(arg.BasePointName) == true)
                            {
                                if (resistCover == true)
                                {
                                    var offset = ResistCoverThickness * 2;
                                    h = rect.Height - offset;

                                    var offset2 = ResistCoverThickness * 2;
                                    w = rect.Width - offset2;
                                }
                            }

                            Width = w;
                            Height = h;
                            BasePoint = rect.Center;
                        }
                    }

                    return true;
                case MeasureArg.AxisTypes.AXIS_Z:
                    {
                        // For a depth move, a CenterPoint label on either end doubles the measured
                        // value, so a measured 150 becomes a Depth of 300.
                        double depth = default(double);

                        if (arg.MeasureMoveDepth(rect, ref depth, basePoint, movePoint, false) == true)
                        {
                            if (arg.BasePointLabel == "CenterPoint" || arg.MovePointLabel == "CenterPoint")
                            {
                                depth *= 2;
                            }

                            // Dragging from an upper point to a lower or centre point moves
                            // BasePoint along Normal by the full change. Example: Depth 3000
                            // becoming 2800 shifts BasePoint by 200 along Normal.
                            if (arg.BasePointLabel.EndsWith("OfUpper") == true && (arg.MovePointLabel.EndsWith("OfLower") == true || arg.MovePointLabel == "CenterPoint") == true)
                            {
                                var offsetVector = Normal * (Depth - depth);

                                var p = BasePoint + offsetVector;

                                BasePoint = p;
                            }
                            else if (arg.BasePointLabel == "CenterPoint")
                            {
                                // With the centre as base, BasePoint moves half the change, so
                                // both ends move equally. Other label pairs keep BasePoint and
                                // change only Depth.
                                var offsetVector = Normal * (Depth - depth) * 0.5;

                                var p = BasePoint + offsetVector;

                                BasePoint = p;
                            }

                            // Depth is set only when MeasureMoveDepth succeeds, but the Z case
                            // returns true either way.
                            Depth = depth;
                        }
                    }

                    return true;
                default:
                    return false;
            }
        }

        #endregion

        #region 公開メソッド（ハンドル操作）
        /// <summary>
        /// ハンドル移動
        /// </summary>
        /// <param name="arg">ハンドル移動引数</param>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            Backup();

            // Top and Bottom handles change Height, Right and Left change Width, and the upper or
            // lower centre handles change Depth; any other name changes nothing after the backup.
            if (arg.Name == "TopPointOfLower" || arg.Name == "BottomPointOfLower")
            {
                // With a centre base the drag value is doubled, because both sides move about
                // BasePoint, which stays put. The candidate passes through
                // Calc.GetAboveMinimumValue and then GetModifyHeight.
                if (arg.basePointIsCenter == true)
                {
                    var t = arg.Value * 2;

                    var v = Calc.GetAboveMinimumValue(false, Height, t);

                    Height = GetModifyHeight(v);
                }
                else
                {
                    var t = arg.Value;
                    var v = Calc.GetAboveMinimumValue(false, Height, t);

                    v = GetModifyHeight(v);

                    // With a fixed opposite edge, BasePoint moves half the size change along
                    // YVector, so the edge opposite the dragged handle keeps its place. Example:
                    // Height 600 to 500 moves BasePoint by 50.
                    if (arg.Name == "TopPointOfLower")
                    {
                        var offsetVector = YVector * ((Height - v) * 0.5);

                        var p = BasePoint - offsetVector;

                        BasePoint = p;
                    }
                    else
                    {
                        var offsetVector = YVector * ((Height - v) * 0.5);

                        var p = BasePoint + offsetVector;

                        BasePoint = p;
                    }

                    // Height is assigned only after the shift, because the shift uses the old
                    // Height.
                    Height = v;
                }
            }
            else if (arg.Name == "RightPointOfLower" || arg.Name == "LeftPointOfLower")
            {
                if (arg.basePointIsCenter == true)
                {
                    var t = arg.Value * 2;
                    var v = Calc.GetAboveMinimumValue(false, Width, t);

                    Width = GetModifyWidth(v);
                }
                else
                {
                    var t = arg.Value;
                    var v = Calc.GetAboveMinimumValue(false, Width, t);

                    v = GetModifyWidth(v);

                    // This is the same pattern along Vector for width, with the offset using the
                    // old Width before it is replaced.
                    if (arg.Name == "RightPointOfLower")
                    {
                        var offsetVector = Vector * ((Width - v) * 0.5);

                        var p = BasePoint - offsetVector;

                        BasePoint = p;
                    }
                    else
                    {
                        var offsetVector = Vector * ((Width - v) * 0.5);

                        var p = BasePoint + offsetVector;

                        BasePoint = p;
                    }

                    Width = v;
                }
            }
            else if (arg.Name == "CenterPointOfUpper" || arg.Name == "CenterPointOfLower")
            {
                // When dragged from an end, the lower centre handle moves BasePoint by the full
                // depth change along Normal, while the upper centre handle leaves BasePoint in
                // place.
                if (arg.basePointIsCenter == false)
                {
                    var t = arg.Value;
                    var v = Calc.GetAboveMinimumValue(false, Depth, t);

                    if (arg.Name == "CenterPointOfLower")
                    {
                        var offsetVector = Normal * (Depth - v);

                        var p = BasePoint + offsetVector;

                        BasePoint = p;
                    }

                    Depth = v;
                }
                else
                {
                    // With a centre base the value is doubled and BasePoint moves half the change
                    // along Normal, so both ends move by the same amount.
                    var t = arg.Value * 2;
                    var v = Calc.GetAboveMinimumValue(false, Depth, t);

                    var offsetVector = Normal * ((Depth - v) * 0.5);
                    var p = BasePoint + offsetVector;

                    BasePoint = p;

                    Depth = v;
                }
            }
        }

        /// <summary>
        /// 円半径変更
        /// </summary>
        /// <param name="arg">円半径変更引数</param>
        public virtual void ModifyRadiusOfCircle(ModifyRadiusOfCircleArg arg)
        {
            Backup();

            // The radius is rounded by Calc.RoundEntity first; only handle names ending with
            // "Lower" are applied.
            var radius = Calc.RoundEntity(arg.Radius);

            if (arg.Name.EndsWith("Lower"))
            {
                if (arg.IsBaseOppositePoint)
                {
                    // When the opposite point is the base, BasePoint moves along arg.Vector by the
                    // radius change, less normal times Point.Valvavan(normal, offsetWidth).
                    // Example: width 400 and radius 250 give 50 along arg.Vector before that part
                    // is taken off.
                    var offsetWidth = arg.Vector * (radius - width * 0.5);

                    Point offsetHeight = normal * Point.Valvavan(normal, offsetWidth);

                    offsetWidth -= offsetHeight;

                    basePoint += offsetWidth;
                }

                // width stores the diameter, so it is twice the rounded radius.
                width = radius * 2;
            }
        }
        #endregion

        #region 公開メソッド（二次平面でのハンドル移動処理）

        /// <summary>
        /// ハンドル移動
        /// </summary>
        /// <param name="arg">ハンドル移動引数</param>
        public virtual void ModifyOnPlane(ModifyOnPlaneArg arg)
        {
            Backup();

            // Only CenterPointOfPassUpper is handled. Both offsets are summed with the drag, then
            // only the larger in absolute value is kept and the other is zeroed, so the top shifts
            // along one axis. Example: drag (30, -50) from (0, 0) keeps OffsetOfHeight -50. A tie
            // keeps width.
            if (arg.Name == "CenterPointOfPassUpper")
            {
                var x = arg.XValue;

                var offsetX = OffsetOfWidth + x;

                var y = arg.YValue;

                var offsetY = OffsetOfHeight + y;

                if (System.Math.Abs(offsetX) >= System.Math.Abs(offsetY))
                {
                    OffsetOfWidth = offsetX;
                    OffsetOfHeight = 0;
                }
                else
                {
                    OffsetOfWidth = 0;
                    OffsetOfHeight = offsetY;
                }
            }
        }
        #endregion

        #region 公開メソッド（ハンドル角度操作）
        /// <summary>
        /// ハンドル角度変更
        /// </summary>
        /// <param name="arg">ハンドル角度変更引数</param>
        public virtual void ModifyAngle(ModifyAngleArg arg)
        {
            // lowerAngle holds the requested angle after it is clamped.
            var lowerAngle = default(double);

            var param = default(string);

            param = null;

            Backup();

            if (arg.Name == "CutAngleLeft" || arg.Name == "CutAngleRight")
            {
                lowerAngle = arg.Angle;

                // The angle is limited to the range -75 to 75, so a request of 80 becomes 75.
                if (lowerAngle > 75)
                {
                    lowerAngle = 75;
                }
                else if (lowerAngle < -75)
                {
                    lowerAngle = -75;
                }

                param = null;

                // The upper left and right points are read before CutAngle changes and read again
                // after; the distance between them times |cos CutAngle| gives v before and w
                // after. Example: distance 500 at 0 gives v = 500.
                GetParameter("LeftPointOfUpper", ref param);

                var p = Point.Parse(param);

                GetParameter("RightPointOfUpper", ref param);

                var offsetP = Point.Parse(param);

                var dis = p.Distance(offsetP);

                var v = System.Math.Abs(System.Math.Cos(Angle.ToRadian(CutAngle))) * dis;

                var beforeAngle = CutAngle;

                // The left handle stores the angle as given and the right handle negates it, so
                // the sign of CutAngle records the side.
                if (arg.Name == "CutAngleLeft")
                {
                    CutAngle = lowerAngle;
                }
                else
                {
                    CutAngle = -lowerAngle;
                }

                GetParameter("LeftPointOfUpper", ref param);

                var offsetP2 = Point.Parse(param);

                GetParameter("RightPointOfUpper", ref param);

                var offsetP3 = Point.Parse(param);

                var dir = offsetP2.Distance(offsetP3);

                var w = System.Math.Abs(System.Math.Cos(Angle.ToRadian(CutAngle))) * dir;

                var offsetHeight1 = default(double);

                // The old tilt adds tan(|beforeAngle|)*v only when its sign matches the dragged
                // side. Example: beforeAngle 30 on CutAngleRight with v 500 gives about 288.7.
                if (beforeAngle > 0 && arg.Name == "CutAngleRight")
                {
                    offsetHeight1 = System.Math.Tan(Angle.ToRadian(beforeAngle)) * v;
                }
                else if (beforeAngle < 0 && arg.Name == "CutAngleLeft")
                {
                    offsetHeight1 = System.Math.Tan(Angle.ToRadian(-beforeAngle)) * v;
                }

                var offsetHeight2 = default(double);

                // Only a negative new angle adds a term, and its tangent is negative, so
                // offsetHeight2 can only lower offsetH.
                if (lowerAngle < 0)
                {
                    offsetHeight2 = System.Math.Tan(Angle.ToRadian(lowerAngle)) * w;
                }

                var offsetH = offsetHeight2 + offsetHeight1;

                // k is taken before Depth changes, so OffsetOfWidth shrinks in proportion to
                // Depth. Example: offset 100, Depth 1000 and offsetH 200 give Depth 800 and offset
                // 80.
                var k = OffsetOfWidth / Depth;

                Depth = Depth - offsetH;

                OffsetOfWidth = OffsetOfWidth - (k * offsetH);
            }
            else if (arg.Name == "CutAngleTop" || arg.Name == "CutAngleBottom")
            {
                // This mirrors the left/right steps using the upper top and bottom points and
                // OffsetOfHeight; here Top negates the angle, Bottom keeps it, and the old-angle
                // sign tests are swapped.
                lowerAngle = arg.Angle;

                if (lowerAngle > 75)
                {
                    lowerAngle = 75;
                }
                else if (lowerAngle < -75)
                {
                    lowerAngle = -75;
                }

                param = null;

                GetParameter("TopPointOfUpper", ref param);

                var p = Point.Parse(param);

                GetParameter("BottomPointOfUpper", ref param);

                var offsetP = Point.Parse(param);

                var dis = p.Distance(offsetP);

                var v = System.Math.Abs(System.Math.Cos(Angle.ToRadian(CutAngle))) * dis;

                var beforeAngle = CutAngle;

                if (arg.Name == "CutAngleTop")
                {
                    CutAngle = -lowerAngle;
                }
                else
                {
                    CutAngle = lowerAngle;
                }

                GetParameter("TopPointOfUpper", ref param);

                var offsetP2 = Point.Parse(param);

                GetParameter("BottomPointOfUpper", ref param);

                var offsetP3 = Point.Parse(param);

                var dir = offsetP2.Distance(offsetP3);

                var w = System.Math.Abs(System.Math.Cos(Angle.ToRadian(CutAngle))) * dir;

                var offsetHeight1 = default(double);

                if (beforeAngle < 0 && arg.Name == "CutAngleBottom")
                {
                    offsetHeight1 = System.Math.Tan(Angle.ToRadian(-beforeAngle)) * v;
                }
                else if (beforeAngle > 0 && arg.Name == "CutAngleTop")
                {
                    offsetHeight1 = System.Math.Tan(Angle.ToRadian(beforeAngle)) * v;
                }

                var offsetHeight2 = default(double);

                if (lowerAngle < 0)
                {
                    offsetHeight2 = System.Math.Tan(Angle.ToRadian(lowerAngle)) * w;
                }

                var offsetH = offsetHeight2 + offsetHeight1;

                var k = OffsetOfHeight / Depth;

                Depth = Depth - offsetH;

                OffsetOfHeight = OffsetOfHeight - (k * offsetH);
            }
        }
        #endregion

        #region 公開メソッド（配管系システム情報モードでのポイント取得）
        /// <summary>
        /// BasePoint is returned whatever connectCenter is.
        /// </summary>
        public virtual Point GetRouteInfomationBasePoint([MarshalAs(UnmanagedType.U1)] bool connectCenter)
        {
            return BasePoint;
        }
        #endregion

        #region 公開メソッド（判定）

        /// <summary>
        /// 形状判定
        /// </summary>
        /// <param name="entity">判定対象のエンティティ</param>
        /// <returns>結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNearShape(Entity entity)
        {
            // Only another APillar can match. Checks run from position through directions, type,
            // sizes, cover and offsets, and the first difference returns false.
            var p2 = entity as APillar;

            if (p2 == null)
            {
                return false;
            }

            var basePoint = BasePoint;
            var basePoint2 = p2.BasePoint;

            // External pillars are compared with ExternalBasePoint added, so both positions are
            // taken in the same frame.
            if (IsExternal == true)
            {
                var offsetPoint = ExternalBasePoint;

                basePoint += offsetPoint;
            }

            if (p2.IsExternal == true)
            {
                var offsetPoint = p2.ExternalBasePoint;

                basePoint2 += offsetPoint;
            }

            if (basePoint.IsNear(basePoint2) == false)
            {
                
                GC.KeepAlive(this);
		return false;
            }

            var vector2 = p2.Vector;

            var vector = Vector;

            if (vector.IsNear(vector2) == false)
            {
                
                GC.KeepAlive(this);
		return false;
            }

            var normal2 = p2.Normal;

            var normal = Normal;

            if (normal.IsNear(normal2) == false)
            {
                
                GC.KeepAlive(this);
		return false;
            }

            if (this.Type != p2.Type)
            {
                
                GC.KeepAlive(this);
		return false;
            }

            if (Calc.IsNearValue(Width, p2.Width) == false)
            {
                
                GC.KeepAlive(this);
		return false;
            }

            // The types are already equal here, so this skips Height only when both are cylinders,
            // whose size is held in Width alone.
            if (p2.Type != PillarType.Cylinder)
            {
                if (Calc.IsNearValue(Height, p2.Height) == false)
                {
                    
                    GC.KeepAlive(this);
		return false;
                }
            }

            if (Calc.IsNearValue(Depth, p2.Depth) == false)
            {
                
                GC.KeepAlive(this);
		return false;
            }

            if (Type == PillarType.HType)
            {
                if (Calc.IsNearValue(WebThickness, p2.WebThickness) == false)
                {
                    return false;
                }

                if (Calc.IsNearValue(FlangeThickness, p2.FlangeThickness) == false)
                {
                    return false;
                }
            }
            else if (Type == PillarType.OType)
            {
                if (Calc.IsNearValue(Thickness, p2.Thickness) == false)
                {
                    return false;
                }
            }

            if (IsResistCover != p2.IsResistCover)
            {
                return false;
            }

            // Cover thickness is compared only when both have a cover, and cover shape only for
            // HType.
            if (IsResistCover == true)
            {
                var resist = p2.ResistCoverThickness;

                if (Calc.IsNearValue(ResistCoverThickness, resist) == false)
                {
                    return false;
                }

                if (Type == PillarType.HType)
                {
                    if (this.ResistCoverShape != p2.ResistCoverShape)
                    {
                        return false;
                    }
                }
            }

            if (Calc.IsNearValue(OffsetOfWidth, p2.OffsetOfWidth) == false)
            {
                return false;
            }

            if (Calc.IsNearValue(OffsetOfHeight, p2.OffsetOfHeight) == false)
            {
                return false;
            }

            // The cut directions are compared last; equal cut vectors complete the match.
            var cvector = p2.CutVector;

            var cut = CutVector;

            if (cut.IsNear(cvector) == false)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region 公開メソッド（アプリケーション情報）

        /// <summary>
        /// ビューポート情報コピー
        /// </summary>
        public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
        {
            base.CopyViewportInfo(sourceViewportID, copyViewportID);

            // Cover view settings are kept apart from the base entity's, so they are copied too,
            // and only when a cover exists. The backup shares the hidden lines, which a viewport copy leaves as they are.
            if (IsResistCover == true)
            {
                Backup(BackupHiddenLinesMode.Shared);

                var manage = resistCoverSetting;

                if (manage != null)
                {
                    manage.CopyViewportInfo(sourceViewportID, copyViewportID);
                }
            }
            
            GC.KeepAlive(this);
        }

        #endregion

        #region 列挙型

        /// <summary>
        /// 柱のタイプ
        /// </summary>
        public enum PillarType
        {
            /// <summary>
            /// The methods above branch only on Cylinder, HType and OType; every other value takes
            /// the rectangular paths.
            /// </summary>
            Cube = 0,
            Cylinder = 1,
            HType = 2,
            OType = 3,
            // Other names the files give the square pillar.
            NType = Cube,
            OrthogonalType = Cube,
            Ahead = 4,
            Box = Cube,
            CircularPillarType = 6,
            Cubical = 7,
            Default = 8,
            FloorRod = 9,
            /// <summary>
            /// H and HSteel share HType's value and O shares OType's, so the type comparison in
            /// IsNearShape and the HType and OType branches treat them as those types.
            /// </summary>
            H = HType,
            HSteel = HType,
            HTypeSted = 11,
            IPillarType = 12,
            Normal = 13,
            O = OType,
            OTypeSted = 14,
            Polygon = 15,
            RectangularPillarType = 16,
            Round = 17,
            Square = 18,
            TypeO = 19,
            WallRod = 20,
            鉄筋コンクリート = 21,
        }

        #endregion
    }
}
