/*
 * Models a VAV or CAV duct box: a rectangular or circular body whose sizes live in six inherited
 * data slots (length, width, thickness, control device W, H and L), and whose two ends are chained
 * items numbered 1 and 2 that carry the sizes of the connecting ducts. Property setters call
 * Backup before a change. Geometry helpers turn the end points and body sizes into floor-relative
 * heights, corner and edge points, and snap points. GetParameter and SetParameter expose all of
 * this as named text values, which the property grid, spot creation and exports go through.
 * SetChainedItem rebuilds the two ends and, when size adjustment is on, copies the duct size into
 * the body. Drawing, CEQ export, static pressure, aggregation and the DordeNo spreadsheet row all
 * read this state, and Read and Write persist the three flags and six slots.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// VAV と CAV の構成要素クラスです。
    /// 変数の意味の上段が dataStr に記録されているデータです。
    /// 変数の意味の下段が図形上で弄るとき、実際にアクセスしている思われるデータです。
    /// </summary>
    [Serializable]
    public class AirVolume : DuctParts, IDordeNoExport
    {
        /// <summary>
        /// Parameterless constructor. Clone creates instances this way and then fills them through
        /// Copy; the data slots and the two chained ends are set later by Read, InitializeData or
        /// SetChainedItem.
        /// </summary>
        public AirVolume()
        {
        }

        #region メンバ、プロパティ

        /// <summary>
        /// 吹出口タイプかどうか
        /// </summary>
        private bool isSpiralDuctCircleType;

        /// <summary>
        /// 吹き出し口タイプかどうか
        /// </summary>
        public bool IsSpiralDuctCircleType
        {
            get
            {
                return isSpiralDuctCircleType;
            }
            set
            {
                // The new value is compared through the getter, so Backup runs only for a real
                // change and assigning the current value again does nothing.
                // SetParameter("AirVolumeType"), Copy and Read assign the backing field directly
                // and so skip Backup.
                if (IsSpiralDuctCircleType != value)
                {
                    Backup();
                    isSpiralDuctCircleType = value;
                }
            }
        }

        /// <summary>
        /// 直径
        /// </summary>
        public double Diameter
        {
            get
            {
                // Diameter and Width both read data slot 1, so for a circular body the diameter is
                // the width-direction size. The cast expects a boxed double in the slot, which
                // Read and InitializeData put there through DuctParts.GetDataList.
                var ret = (double)data[1];
                // GC.KeepAlive(this) only keeps this instance reachable up to this point; it has
                // no effect on the value returned.
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                // Writing the diameter fills slots 1 and 2 together, so Width and Thickness become
                // equal; for example setting 600 makes Diameter, Width and Thickness all read 600.
                // Backup runs first and only when the value changes.
                if (Diameter != value)
                {
                    Backup();
                    data[1] = value;
                    data[2] = value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 長さ
        /// </summary>
        public double Length
        {
            get
            {
                // Length is data slot 0, defaulting to 1200 in Read and InitializeData.
                // SetChainedItem places each end half this length from its given point, and the
                // drawn body uses it as its depth.
                var ret = (double)data[0];
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                if (Length != value)
                {
                    Backup();
                    data[0] = value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 幅
        /// </summary>
        public double Width
        {
            get
            {
                // Width reads the same slot 1 as Diameter, so a change through either property is
                // seen by both. It is the extent along the alignment Normal in the height and
                // corner calculations below.
                var ret = (double)data[1];
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                if (Width != value)
                {
                    Backup();
                    // Only slot 1 is written here, unlike the Diameter setter, so Thickness keeps
                    // its own value.
                    data[1] = value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 厚さ
        /// </summary>
        public double Thickness
        {
            get
            {
                // Thickness is data slot 2, defaulting to 800. The corner, edge and height
                // calculations offset along YVector by half of it.
                var ret = (double)data[2];
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                if (Thickness != value)
                {
                    Backup();
                    data[2] = value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 風量形状Wの値
        /// </summary>
        public double DuctW
        {
            get
            {
                // The W value is read from chained end 1. When there are no chained items, or only
                // one, 0 is returned instead of reading an end.
                if (ChainedItems != null && ChainedItems.Count >= 2)
                {
                    var ret = get_ChainedItem(1).Size.Value1;
                    GC.KeepAlive(this);
                    return ret;
                }
                GC.KeepAlive(this);
                return 0;
            }
            set
            {
                if (ChainedItems != null && ChainedItems.Count >= 2)
                {
                    // The equality check is made against end 2. When end 2 already holds the
                    // value, the setter returns before Backup; otherwise both ends receive the
                    // same W, so the two connections carry one size.
                    if (get_ChainedItem(2).Size.Value1 == value)
                    {
                        GC.KeepAlive(this); return;
                    }

                    Backup();
                    get_ChainedItem(1).Size.Value1 = value;
                    get_ChainedItem(2).Size.Value1 = value;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 風量形状Hの値
        /// </summary>
        public double DuctH
        {
            get
            {
                if (ChainedItems != null && ChainedItems.Count >= 2)
                {
                    // The H value is read from chained end 2, and 0 is returned when fewer than
                    // two ends exist.
                    var ret = get_ChainedItem(2).Size.Value2;
                    GC.KeepAlive(this);
                    return ret;
                }
                GC.KeepAlive(this);
                return 0;
            }
            set
            {
                if (ChainedItems != null && ChainedItems.Count >= 2)
                {
                    // As with DuctW, end 2's value is compared first, and an equal value returns
                    // without Backup.
                    if (get_ChainedItem(2).Size.Value2 == value)
                    {
                        GC.KeepAlive(this); return;
                    }

                    // Backup precedes writing H to both ends, so ends 1 and 2 carry the same H
                    // afterward.
                    Backup();
                    get_ChainedItem(1).Size.Value2 = value;
                    get_ChainedItem(2).Size.Value2 = value;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 風量のサイズを調整する
        /// </summary>
        private bool isAdjustAirVolumeSize;

        /// <summary>
        /// 風量のサイズを調整するかどうか
        /// </summary>
        public bool IsAdjustAirVolumeSize
        {
            get
            {
                return isAdjustAirVolumeSize;
            }
            set
            {
                // When this flag is true, the height getters defer to the base class,
                // GetPropertyState makes the body size read-only, and SetChainedItem copies end
                // 1's duct size into end 2 and into the body size.
                if (IsAdjustAirVolumeSize != value)
                {
                    Backup();
                    isAdjustAirVolumeSize = value;
                }
            }
        }

        /// <summary>
        /// 制御機器のサイズを表示するかどうか
        /// </summary>
        private bool isControlDeviceSize;

        /// <summary>
        /// 制御機器のサイズを表示するかどうか
        /// </summary>
        public bool IsControlDeviceSize
        {
            get
            {
                return isControlDeviceSize;
            }
            set
            {
                // When true, the control device box is drawn, its size and angle properties become
                // editable, and CEQ export writes its BX, BY and BZ values; when false, those
                // values are exported as zero.
                if (IsControlDeviceSize != value)
                {
                    Backup();
                    isControlDeviceSize = value;
                }
            }
        }

        /// <summary>
        /// 制御機器W
        /// </summary>
        public double ControlDeviceW
        {
            get
            {
                // Control device W is data slot 3 (default 100). CreateControlDevicePrimitive uses
                // it as the box depth measured out from the body along YVector.
                var ret = (double)data[3];
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                if (ControlDeviceW != value)
                {
                    Backup();
                    data[3] = value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 制御機器H
        /// </summary>
        public double ControlDeviceH
        {
            get
            {
                // Control device H is data slot 4 (default 100) and becomes the height of the
                // device box face.
                var ret = (double)data[4];
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                if (ControlDeviceH != value)
                {
                    Backup();
                    data[4] = value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 制御機器L
        /// </summary>
        public double ControlDeviceL
        {
            get
            {
                // Control device L is data slot 5 (default 150) and becomes the face width of the
                // device box, laid along the body Vector.
                var ret = (double)data[5];
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                if (ControlDeviceL != value)
                {
                    Backup();
                    data[5] = value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 制御機器の回転角度
        /// </summary>
        public double ControlDeviceAngle
        {
            get
            {
                // Returns the angle of YVector about the body axis, measured from a reference
                // direction chosen by whether the body lies near the XY plane.
                // GetParameter("ControlDeviceAngle") reads it and rounds it to two decimals.
                var angle = 0.0;

                var v = Vector;
                // For a body whose Vector lies near the XY plane, the reference is world X. A
                // YVector with negative Y negates the angle so the result carries a sign, except
                // when YVector is parallel to X, where Point.Angle's value is kept as is.
                if (v.IsNearXY())
                {
                    Point normal = Point.XVector;
                    angle = Point.Angle(YVector, normal);
                    if (!YVector.IsParallel(Point.XVector))
                    {
                        if (YVector.Y < 0.0)
                            angle = angle * -1.0;
                    }
                }
                else
                {
                    // 回転行列を取り出す
                    var vectorZ = Point.ZVector;
                    // For a tilted body, Vector crossed with world Z is horizontal and
                    // perpendicular to Vector. Crossing Vector with that gives a direction
                    // perpendicular to Vector inside the vertical plane that contains Vector,
                    // which becomes the reference.
                    var tempXvector = Point.Cross(Vector, vectorZ);
                    var tempNormal = Point.Cross(Vector, tempXvector);

                    // 正規化した新しい座標系XYZベクトルを得る
                    var unitNormal = tempNormal.UnitVector();
                    // The reference is flipped to point upward, so Vector and its negation produce
                    // the same reference and the same angle magnitude.
                    if (unitNormal.Z < 0.0)
                    {
                        unitNormal *= -1.0;
                    }

                    // XYベクトルと新しい座標系のY軸ベクトル(配置平面の法線)がなす角度を求める
                    angle = Point.Angle(YVector, unitNormal);

                    // When YVector is parallel to the reference, the angle is taken from
                    // Point.Angle with no sign applied.
                    if (!YVector.IsParallel(unitNormal))
                    {
                        // もしもYベクトルがXベクトルと平行だった場合
                        if (YVector.IsParallel(Point.XVector))
                        {
                            // If YVector lies along world X, its X component decides the sign;
                            // otherwise a positive Y component makes the angle negative.
                            if (YVector.X < 0.0)
                                angle = angle * -1.0;
                        }

                        else
                        {
                            if (YVector.Y > 0.0)
                                angle = angle * -1.0;
                        }
                    }

                }

                // The angle is returned in the same unit that the setter passes to Angle.Revise360
                // and Matrix.RotationV.
                return angle;
            }
            set
            {
                var val = value;
                // Backup runs even when the angle is unchanged. The requested value is then passed
                // through Angle.Revise360, so every branch below works with the wrapped angle.
                Backup();
                Container container = null;

                // 値の丸め込みを行う
                val = Angle.Revise360(val);

                // With ContainerID 0 the part is outside any container, and the rotation is stored
                // in its own alignment Normal; otherwise the rotation is handed to the container
                // through AxisRotationContainer.
                if (ContainerID == 0)
                {
                    var align = PartsAlignmentInfo;
                    if (Vector.IsNearXY())
                    {
                        // For a near-horizontal body, world X is rotated about world Z by the
                        // angle. The new Normal is the unit cross product of Vector and that
                        // rotated direction, so it stays perpendicular to the body axis.
                        var axisZrotateMat = Matrix.RotationV(Point.ZVector, val);
                        var vectorX = Point.XVector * axisZrotateMat; // XY座標上での回転ベクトル

                        var normal = Point.Cross(Vector, vectorX);
                        align.Normal = normal.UnitVector();
                    }
                    else
                    {
                        // 回転行列を取り出す
                        var vectorZ = Point.ZVector;
                        // The tilted case rebuilds the same upward reference as the getter:
                        // perpendicular to Vector, inside the vertical plane through Vector, with
                        // non-negative Z.
                        var tempXvector = Point.Cross(Vector, vectorZ);
                        var tempNormal = Point.Cross(Vector, tempXvector);

                        // 正規化した新しい座標系XYZベクトルを得る
                        var unitNormal = tempNormal.UnitVector();
                        if (unitNormal.Z < 0.0)
                        {
                            unitNormal *= -1.0;
                        }

                        // 新しい座標系XYZを元のXYベクトルに投影した値が逆を向いていた場合、座標系を反転する
                        var normal = Vector;
                        Point topPoint = Vector;
                        // The rotation axis is Vector, negated if needed so that it points toward
                        // positive Y when Vector is perpendicular to world X, and toward positive
                        // X otherwise. Bodies facing opposite ways therefore turn the same way for
                        // the same angle.
                        if (Point.XVector.IsVertical(topPoint))
                        {
                            if (Vector.Y < 0)
                                normal = -normal;
                        }
                        else
                        {
                            if (Vector.X < 0)
                                normal = -normal;
                        }

                        // アイテムを回転させる
                        var mat = Matrix.RotationV(normal, val);
                        // The reference is rotated about that axis by the angle. Crossing Vector
                        // with the result gives the new Normal, which is normalised before it is
                        // stored.
                        var vectorY = unitNormal * mat;

                        var tempNormal2 = Point.Cross(Vector, vectorY);
                        align.Normal = tempNormal2.UnitVector();
                    }
                    // The edited alignment is written back through the PartsAlignmentInfo setter
                    // so that the new Normal takes effect.
                    PartsAlignmentInfo = align;
                }
                else
                {
                    container = null;
                    // GetContainerNode fills container through ref. Both it and the returned node
                    // must be non-null, or nothing is rotated after the Backup above.
                    var node = GetContainerNode(ref container);
                    if (container != null && node != null)
                    {
                        // The rotation is applied to a collection that holds only this entity,
                        // looked up again by its ID.
                        var entities = new DbEntities();
                        entities.Add(FindEntity(ID));
                        // A near-horizontal body is rotated by the angle as given.
                        if (Vector.IsNearXY())
                        {
                            container.AxisRotationContainer(entities, val);
                        }
                        else
                        {
                            // For a tilted body, the sign of the turn depends on which way the
                            // node's movement faces in plan. The normal is the negated movement
                            // vector, negated back when ReverseFlag is set, and its XY angle is
                            // passed through Angle.Revise360.
                            var bias = 1;

                            // 配置平面の法線ベクトルを計算する
                            Point normalVector = -node.Movement.Vector;
                            if (node.Movement.ReverseFlag)
                                normalVector = -normalVector;

                            var nAngle = Angle.Revise360(normalVector.AngleXY());
                            // bias is -1 near 90 degrees and for any angle below 90 or above 270,
                            // and stays 1 near 270 and between them. For example, a plan angle of
                            // 0 gives -1, so the container turns by +val, while 180 gives 1 and a
                            // turn of -val.
                            if (Angle.IsNear(nAngle, 90.0))
                            {
                                bias = -1;
                            }
                            else if (Angle.IsNear(nAngle, 270.0))
                            {
                            }
                            else
                            {
                                if (nAngle < 90.0 || nAngle > 270.0)
                                {
                                    bias = -1;
                                }
                            }
                            container.AxisRotationContainer(entities, -val * bias);
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 送風口の高さ(中心高さ)を求める。
        /// </summary>
        public override double get_Height(short no)
        {
            // An end whose size type is 0 or CircleDuct reports its center height. Any other end,
            // or a missing end, reports the base class bottom height directly, not this class's
            // get_BottomHeight override.
            if (get_ChainedItem(no) != null)
            {
                if ((int)get_ChainedItem(no).Size.Type == 0
                 || get_ChainedItem(no).Size.Type == SizeType.CircleDuct)
                {
                    GC.KeepAlive(this);
                    return get_CenterHeight(no);
                }
            }

            return base.get_BottomHeight(no);
        }

        /// <summary>
        /// 送風口の高さ(中心高さ)を設定する。
        /// </summary>
        public override void set_Height(short no, double value)
        {
            // Setting mirrors the getter: round or untyped ends are positioned by center height,
            // and all others through the base bottom-height setter.
            if (get_ChainedItem(no) != null)
            {
                if ((int)get_ChainedItem(no).Size.Type == 0
                 || get_ChainedItem(no).Size.Type == SizeType.CircleDuct)
                {
                    set_CenterHeight(no, value);
                    return;
                }
            }
            base.set_BottomHeight(no, value);
        }

        /// <summary>
        /// 送風口の上端高さを求める。
        /// </summary>
        public override double get_TopHeight(short no)
        {
            // With size adjustment on, the base calculation is used unchanged.
            if (IsAdjustAirVolumeSize)
            {
                return base.get_TopHeight(no);
            }

            // Only an existing end with number no is measured; otherwise 0 is returned.
            if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
            {
                var currentSituation = 1.0;
                double revisedHeight;
                // The end's Normal or YVector, whichever is more vertical, is taken as the up
                // axis, and currentSituation flips the offset when that axis points down, so the
                // offset always rises. For example, a Normal of (0,0,-1) with Width 400 gives
                // (0,0,-1)*200*-1 = (0,0,200) above the end point.
                var verticality = System.Math.Abs(get_ChainedItem(no).Normal.Z);
                if (verticality > System.Math.Abs(get_ChainedItem(no).YVector.Z))
                {
                    if (get_ChainedItem(no).Normal.Z < 0)
                        currentSituation = -1;

                    // A circular end on a spiral-circle body uses half the diameter. Otherwise
                    // half Width is used along Normal, or half Thickness along YVector.
                    if (!get_ChainedItem(no).Size.IsRectDuctType() && IsSpiralDuctCircleType)
                    {
                        var upVector = get_ChainedItem(no).Normal * Diameter * 0.5 * currentSituation;
                        var topPoint = get_ChainedItem(no).Point + upVector;

                        // GetReviceHeightFromFloor turns the absolute Z into a height relative to
                        // the end's base floor.
                        revisedHeight = GetReviceHeightFromFloor(topPoint.Z, get_BaseFloorName(no));
                    }
                    else
                    {
                        var upVector = get_ChainedItem(no).Normal * Width * 0.5 * currentSituation;
                        var topPoint = get_ChainedItem(no).Point + upVector;

                        revisedHeight = GetReviceHeightFromFloor(topPoint.Z, get_BaseFloorName(no));
                    }
                }
                else
                {
                    if (get_ChainedItem(no).YVector.Z < 0)
                        currentSituation = -1;

                    if (!get_ChainedItem(no).Size.IsRectDuctType() && IsSpiralDuctCircleType)
                    {
                        var upVector = get_ChainedItem(no).YVector * Diameter * 0.5 * currentSituation;
                        var topPoint = get_ChainedItem(no).Point + upVector;

                        revisedHeight = GetReviceHeightFromFloor(topPoint.Z, get_BaseFloorName(no));
                    }
                    else
                    {
                        var upVector = get_ChainedItem(no).YVector * Thickness * 0.5 * currentSituation;
                        var topPoint = get_ChainedItem(no).Point + upVector;

                        revisedHeight = GetReviceHeightFromFloor(topPoint.Z, get_BaseFloorName(no));
                    }
                }

                return revisedHeight;
            }
            return 0;
        }

        /// <summary>
        /// 送風口の上端高さを設定する。
        /// </summary>
        public override void set_TopHeight(short no, double value)
        {
            // Only reading is specialised in this class; the setter keeps the base behaviour.
            base.set_TopHeight(no, value);
        }

        /// <summary>
        /// 本体の下端高さ
        /// </summary>
        public double BottomHeight
        {
            get
            {
                // The body's own Normal and Width give the half-extent. currentSituation turns the
                // offset upward, and subtracting it from BasePoint reaches the lowest point, which
                // is then converted to a height above BaseFloorName.
                var currentSituation = 1.0;
                if (Normal.Z < 0)
                    currentSituation = -1;
                var downVector = Normal * Width * 0.5 * currentSituation;
                var bottomPoint = BasePoint - downVector;

                return GetReviceHeightFromFloor(bottomPoint.Z, BaseFloorName);
            }
            set
            {
                // Moves BasePoint along Normal by the difference between the wanted and the
                // current height; for example, a current 2500 and a wanted 2600 move it by
                // Normal*100. An equal value leaves BasePoint untouched.
                var heightDiff = BottomHeight;
                if (heightDiff != value)
                {
                    heightDiff = (value - heightDiff);
                    var upVector = Normal * heightDiff;
                    var movePoint = BasePoint + upVector;
                    BasePoint = movePoint;
                }
            }
        }

        /// <summary>
        /// 送風口の下端高さを求める。
        /// </summary>
        public override double get_BottomHeight(short no)
        {
            // With size adjustment on, the base bottom height is used unchanged.
            if (IsAdjustAirVolumeSize)
            {
                return base.get_BottomHeight(no);
            }

            // Same axis choice and sign rule as get_TopHeight, but the half-extent is subtracted
            // from the end point to reach the lowest point. A missing end gives 0.
            if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
            {
                var currentSituation = 1.0;
                double revisedHeight;
                var verticality = System.Math.Abs(get_ChainedItem(no).Normal.Z);
                if (verticality > System.Math.Abs(get_ChainedItem(no).YVector.Z))
                {
                    if (get_ChainedItem(no).Normal.Z < 0)
                        currentSituation = -1;

                    if (!get_ChainedItem(no).Size.IsRectDuctType() && IsSpiralDuctCircleType)
                    {
                        var upVector = get_ChainedItem(no).Normal * Diameter * 0.5 * currentSituation;
                        var topPoint = get_ChainedItem(no).Point - upVector;

                        revisedHeight = GetReviceHeightFromFloor(topPoint.Z, get_BaseFloorName(no));
                    }
                    else
                    {
                        var upVector = get_ChainedItem(no).Normal * Width * 0.5 * currentSituation;
                        var topPoint = get_ChainedItem(no).Point - upVector;

                        revisedHeight = GetReviceHeightFromFloor(topPoint.Z, get_BaseFloorName(no));
                    }
                }
                else
                {
                    if (get_ChainedItem(no).YVector.Z < 0)
                        currentSituation = -1;

                    if (!get_ChainedItem(no).Size.IsRectDuctType() && IsSpiralDuctCircleType)
                    {
                        var upVector = get_ChainedItem(no).YVector * Diameter * 0.5 * currentSituation;
                        var topPoint = get_ChainedItem(no).Point - upVector;

                        revisedHeight = GetReviceHeightFromFloor(topPoint.Z, get_BaseFloorName(no));
                    }
                    else
                    {
                        var upVector = get_ChainedItem(no).YVector * Thickness * 0.5 * currentSituation;
                        var topPoint = get_ChainedItem(no).Point - upVector;

                        revisedHeight = GetReviceHeightFromFloor(topPoint.Z, get_BaseFloorName(no));
                    }
                }

                return revisedHeight;
            }

            return 0;
        }

        /// <summary>
        /// 送風口の下端高さを設定する。
        /// </summary>
        public override void set_BottomHeight(short no, double value)
        {
            base.set_BottomHeight(no, value);
        }

        /// <summary>
        /// 送風口の上端高さを求める。
        /// </summary>
        public override double get_TopHeightWithInsulation(short no)
        {
            // With size adjustment on, the base insulated top height is used unchanged.
            if (IsAdjustAirVolumeSize)
            {
                return base.get_TopHeightWithInsulation(no);
            }

            // Insulated heights extend the same half-extent by InsulationThickness; for example,
            // Width 400 with insulation 25 offsets 225 from the end point instead of 200.
            if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
            {
                var currentSituation = 1.0;
                double revisedHeight;
                var verticality = System.Math.Abs(get_ChainedItem(no).Normal.Z);
                if (verticality > System.Math.Abs(get_ChainedItem(no).YVector.Z))
                {
                    if (get_ChainedItem(no).Normal.Z < 0)
                        currentSituation = -1;

                    if (!get_ChainedItem(no).Size.IsRectDuctType() && IsSpiralDuctCircleType)
                    {
                        var length = Diameter * 0.5;
                        var refinedLength = InsulationThickness + length;
                        var upVector = get_ChainedItem(no).Normal * (refinedLength) * currentSituation;
                        var topPoint = get_ChainedItem(no).Point + upVector;

                        revisedHeight = GetReviceHeightFromFloor(topPoint.Z, get_BaseFloorName(no));
                    }
                    else
                    {
                        var length = Width * 0.5;
                        var refinedLength = InsulationThickness + length;
                        var upVector = get_ChainedItem(no).Normal * (refinedLength) * currentSituation;
                        var topPoint = get_ChainedItem(no).Point + upVector;

                        revisedHeight = GetReviceHeightFromFloor(topPoint.Z, get_BaseFloorName(no));
                    }
                }
                else
                {
                    if (get_ChainedItem(no).YVector.Z < 0)
                        currentSituation = -1;

                    if (!get_ChainedItem(no).Size.IsRectDuctType() && IsSpiralDuctCircleType)
                    {
                        var length = Diameter * 0.5;
                        // Here the vector is scaled first and then added directly, which gives the
                        // same point as the branches above.
                        var refinedLength = get_ChainedItem(no).YVector * (InsulationThickness + length) * currentSituation;
                        var topPoint = get_ChainedItem(no).Point + refinedLength;

                        revisedHeight = GetReviceHeightFromFloor(topPoint.Z, get_BaseFloorName(no));
                    }
                    else
                    {
                        var length = Thickness * 0.5;
                        var refinedLength = get_ChainedItem(no).YVector * (InsulationThickness + length) * currentSituation;
                        var topPoint = get_ChainedItem(no).Point + refinedLength;

                        revisedHeight = GetReviceHeightFromFloor(topPoint.Z, get_BaseFloorName(no));
                    }
                }

                return revisedHeight;
            }
            return 0;
        }

        /// <summary>
        /// 送風口の上端(保温込み)高さを設定する。
        /// </summary>
        public override void set_TopHeightWithInsulation(short no, double value)
        {
            base.set_TopHeightWithInsulation(no, value);
        }

        /// <summary>
        /// 送風口の下端高さを求める。
        /// </summary>
        public override double get_BottomHeightWithInsulation(short no)
        {
            // With size adjustment on, the base insulated bottom height is used unchanged.
            if (IsAdjustAirVolumeSize)
            {
                return base.get_BottomHeightWithInsulation(no);
            }

            // Mirror of the insulated top height, with the offset subtracted from the end point.
            if (ChainedItems != null && ChainedItems.Count > 0 && ChainedItems.Dictionary.ContainsKey(no))
            {
                var currentSituation = 1.0;
                double revisedHeight;
                var verticality = System.Math.Abs(get_ChainedItem(no).Normal.Z);
                if (verticality > System.Math.Abs(get_ChainedItem(no).YVector.Z))
                {
                    if (get_ChainedItem(no).Normal.Z < 0)
                        currentSituation = -1;

                    if (!get_ChainedItem(no).Size.IsRectDuctType() && IsSpiralDuctCircleType)
                    {
                        var length = Diameter * 0.5;
                        var refinedLength = InsulationThickness + length;
                        var upVector = get_ChainedItem(no).Normal * (refinedLength) * currentSituation;
                        var topPoint = get_ChainedItem(no).Point - upVector;

                        revisedHeight = GetReviceHeightFromFloor(topPoint.Z, get_BaseFloorName(no));
                    }
                    else
                    {
                        var length = Width * 0.5;
                        var refinedLength = InsulationThickness + length;
                        var upVector = get_ChainedItem(no).Normal * (refinedLength) * currentSituation;
                        var topPoint = get_ChainedItem(no).Point - upVector;

                        revisedHeight = GetReviceHeightFromFloor(topPoint.Z, get_BaseFloorName(no));
                    }
                }
                else
                {
                    if (get_ChainedItem(no).YVector.Z < 0)
                        currentSituation = -1;

                    if (!get_ChainedItem(no).Size.IsRectDuctType() && IsSpiralDuctCircleType)
                    {
                        var length = Diameter * 0.5;
                        var refinedLength = get_ChainedItem(no).YVector * (InsulationThickness + length) * currentSituation;
                        var topPoint = get_ChainedItem(no).Point - refinedLength;

                        revisedHeight = GetReviceHeightFromFloor(topPoint.Z, get_BaseFloorName(no));
                    }
                    else
                    {
                        var length = Thickness * 0.5;
                        var refinedLength = get_ChainedItem(no).YVector * (InsulationThickness + length) * currentSituation;
                        var topPoint = get_ChainedItem(no).Point - refinedLength;

                        revisedHeight = GetReviceHeightFromFloor(topPoint.Z, get_BaseFloorName(no));
                    }
                }

                return revisedHeight;
            }

            return 0;
        }

        /// <summary>
        /// 送風口の下端(保温込み)高さを設定する。
        /// </summary>
        public override void set_BottomHeightWithInsulation(short no, double value)
        {
            base.set_BottomHeightWithInsulation(no, value);
        }

        /// <summary>
        /// ベースの文字列に加工を加えた寸法の文字列
        /// </summary>
        public string FormatedSize
        {
            get
            {
                // The size text from PartsSizeName is kept only while sing stays true; once sing
                // turns false, only the bare type name is returned.
                var ret = PartsSizeName();
                var sing = true;
                // Design-symbol entities drop the size when the entity has no container node, or
                // when a route from it ends at a facility entity whose size is not fixed.
                if (IsDesignSymbol())
                {
                    var thisNode = GetContainerNode();
                    if (thisNode != null)
                    {
                        // Each parent and branch index is tried in turn. GetNodesToRouteNode may
                        // return null, and that index is then skipped.
                        for (int i = 0; i < thisNode.ParentNodeCount + thisNode.BranchNodeCount; i++)
                        {
                            var nodes = thisNode.GetNodesToRouteNode(i);
                            if (nodes != null)
                            {
                                // ノードの末尾はルートノードは向いてないはずなので、一番近い風量であることが決められる
                                var node = nodes[nodes.Count - 1];
                                // Only the last node of each route is checked, and the loop stops
                                // at the first unfixed one.
                                var vav = FindEntity(node.ID) as FacilityEntity;
                                if (vav != null && vav.UnfixedSize)
                                {
                                    sing = false;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        sing = false;
                    }
                }

                // A VAV gets the "VAV " prefix, and every other type name, not only CAV, gets "CAV
                // ". For example, a VAV with size text "450×800×1200L (300×200)" gives "VAV
                // 450×800×1200L (300×200)".
                if (IsVAV())
                {
                    if (sing)
                    {
                        ret = "VAV " + ret;
                        GC.KeepAlive(this);
                        return ret;
                    }

                    GC.KeepAlive(this);
                    return "VAV";
                }

                if (sing)
                {
                    ret = "CAV " + ret;
                    GC.KeepAlive(this);
                    return ret;
                }

                GC.KeepAlive(this);
                return "CAV";
            }
        }


        /// <summary>
        /// 部品サブセットコードを返す
        /// </summary>
        public string PartsSubSetCode
        {
            get
            {
                // Returns VAV only when the type name matches the VAV name exactly; any other name
                // gives CAV.
                if (IsVAV())
                {
                    return "VAV";
                }

                return "CAV";

            }
        }


        /*----------------------------------------------------------*/
        /*	部品は自動計算されているので、頂点取得の為に必要
		/*----------------------------------------------------------*/
        #region 頂点

        /// <summary>
        /// 上辺線を決められた比率で分割した上辺的上の指定された座標を取得する(外寸、外法)
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public override Point get_OnLineTopCenter(double position)
        {
            // The top line runs from end 1's point to end 2's point, both raised by half Width
            // along end 1's Normal, so the line stays parallel to the body axis. position goes to
            // Line.Lerp, and CreateSearchPoints samples 0 and 1. Point.Empty is returned when
            // either end is null.
            if (items[1] != null && items[2] != null)
            {
                var v1 = items[1].Normal * Width * 0.5;
                var temp = items[2].Point + v1;
                var v2 = items[1].Normal * Width * 0.5;
                var ret = Line.Lerp(items[1].Point + v2, temp, position);
                GC.KeepAlive(this);
                return ret;
            }
            var ret2 = Point.Empty;
            GC.KeepAlive(this);
            return ret2;
        }

        /// <summary>
        /// 下辺線を決められた比率で分割した下辺的上の指定された座標を取得する(外寸、外法)
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public override Point get_OnLineBottomCenter(double position)
        {
            // Same as the top line, but both endpoints are lowered by half Width along end 1's
            // Normal.
            if (items[1] != null && items[2] != null)
            {
                var v1 = items[1].Normal * Width * 0.5;
                var temp = items[2].Point - v1;
                var v2 = items[1].Normal * Width * 0.5;
                var ret = Line.Lerp(items[1].Point - v2, temp, position);
                GC.KeepAlive(this);
                return ret;
            }
            var ret2 = Point.Empty;
            GC.KeepAlive(this);
            return ret2;
        }

        /// <summary>
        /// 右辺線を決められた比率で分割した右辺的上の指定された座標を取得する(外寸、外法)
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public override Point get_OnLineRightCenter(double position)
        {
            // The right line is offset by half Thickness along end 1's YVector.
            if (items[1] != null && items[2] != null)
            {
                var v1 = items[1].YVector * Thickness * 0.5;
                var temp = items[2].Point + v1;
                var v2 = items[1].YVector * Thickness * 0.5;
                var ret = Line.Lerp(items[1].Point + v2, temp, position);
                GC.KeepAlive(this);
                return ret;
            }
            var ret2 = Point.Empty;
            GC.KeepAlive(this);
            return ret2;
        }

        /// <summary>
        /// 左辺線を決められた比率で分割した左辺的上の指定された座標を取得する(外寸、外法)
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public override Point get_OnLineLeftCenter(double position)
        {
            // The left line is offset by half Thickness against end 1's YVector.
            if (items[1] != null && items[2] != null)
            {
                var v1 = items[1].YVector * Thickness * 0.5;
                var temp = items[2].Point - v1;
                var v2 = items[1].YVector * Thickness * 0.5;
                var ret = Line.Lerp(items[1].Point - v2, temp, position);
                GC.KeepAlive(this);
                return ret;
            }
            var ret2 = Point.Empty;
            GC.KeepAlive(this);
            return ret2;
        }

        /// <summary>
        /// 左下的外寸点も含めた角の座標を取得する
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public Point get_LeftBottomPoint(short no)
        {
            // Corners of the end face numbered no use half Width along the end's Normal and half
            // Thickness along its YVector; left means minus YVector and bottom means minus Normal.
            // For example, with the end at the origin, Normal Z, YVector Y, Width 400 and
            // Thickness 300, this corner is (0,-150,-200).
            var item = items[no];
            if (items != null)
            {
                var v1 = item.Normal * Width * 0.5;
                var v2 = item.YVector * Thickness * 0.5;
                var ret = item.Point - v2 - v1;
                GC.KeepAlive(this);
                return ret;
            }
            var ret2 = Point.Empty;
            GC.KeepAlive(this);
            return ret2;
        }

        /// <summary>
        /// 左上的外寸点も含めた角の座標を取得する
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public Point get_LeftTopPoint(short no)
        {
            var item = items[no];
            if (items != null)
            {
                var v1 = item.Normal * Width * 0.5;
                var v2 = item.YVector * Thickness * 0.5;
                // Left top: minus half Thickness along YVector, plus half Width along Normal.
                var ret = item.Point - v2 + v1;
                GC.KeepAlive(this);
                return ret;
            }
            var ret2 = Point.Empty;
            GC.KeepAlive(this);
            return ret2;
        }

        /// <summary>
        /// 右下的外寸点も含めた角の座標を取得する
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public Point get_RightBottomPoint(short no)
        {
            var item = items[no];
            if (items != null)
            {
                var v1 = item.Normal * Width * 0.5;
                var v2 = item.YVector * Thickness * 0.5;
                // Right bottom: plus half Thickness along YVector, minus half Width along Normal.
                var ret = item.Point + v2 - v1;
                GC.KeepAlive(this);
                return ret;
            }
            var ret2 = Point.Empty;
            GC.KeepAlive(this);
            return ret2;
        }

        /// <summary>
        /// 右上的外寸点も含めた角の座標を取得する
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public Point get_RightTopPoint(short no)
        {
            var item = items[no];
            if (items != null)
            {
                var v1 = item.Normal * Width * 0.5;
                var v2 = item.YVector * Thickness * 0.5;
                // Right top: plus both half-extents.
                var ret = item.Point + v2 + v1;
                GC.KeepAlive(this);
                return ret;
            }
            var ret2 = Point.Empty;
            GC.KeepAlive(this);
            return ret2;
        }

        /// <summary>
        /// 上辺的外寸点の座標を取得する
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public Point get_TopPointOutSide(short no)
        {
            var item = items[no];
            if (items != null)
            {
                // The top outside point is the end point moved half Width against the end's
                // Normal.
                var v1 = item.Normal * Width * 0.5;
                var ret = item.Point - v1;
                GC.KeepAlive(this);
                return ret;
            }
            var ret2 = Point.Empty;
            GC.KeepAlive(this);
            return ret2;
        }

        /// <summary>
        /// 下辺的外寸点の座標を取得する
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public Point get_BottomPointOutSide(short no)
        {
            var item = items[no];
            if (items != null)
            {
                var v1 = item.Normal * Width * 0.5;
                // The bottom outside point is the end point moved half Width along the end's
                // Normal.
                var ret = item.Point + v1;
                GC.KeepAlive(this);
                return ret;
            }
            var ret2 = Point.Empty;
            GC.KeepAlive(this);
            return ret2;
        }

        /// <summary>
        /// 左辺的外寸点の座標を取得する
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public Point get_LeftPointOutSide(short no)
        {
            var item = items[no];
            if (items != null)
            {
                // The left outside point is moved half Thickness against YVector.
                var v1 = item.YVector * Thickness * 0.5;
                var ret = item.Point - v1;
                GC.KeepAlive(this);
                return ret;
            }
            var ret2 = Point.Empty;
            GC.KeepAlive(this);
            return ret2;
        }

        /// <summary>
        /// 右辺的外寸点の座標を取得する
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public Point get_RightPointOutSide(short no)
        {
            var item = items[no];
            if (items != null)
            {
                var v1 = item.YVector * Thickness * 0.5;
                // The right outside point is moved half Thickness along YVector.
                var ret = item.Point + v1;
                GC.KeepAlive(this);
                return ret;
            }
            var ret2 = Point.Empty;
            GC.KeepAlive(this);
            return ret2;
        }

        /// <summary>
        /// 上辺的寸法の座標を取得する
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public Point get_TopPointInSide(short no)
        {
            // Inside points use the connecting duct size instead of the body size: duct W for a
            // rectangular-category end and the diameter otherwise, read as text through
            // GetParameter. If the lookup returns false, the width stays 0 and the end point
            // itself is returned.
            string text = null;
            var chainedItem = items[no];
            if (items != null)
            {
                text = null;
                var width = 0.0;
                if (chainedItem.Size.IsRectDuctCategory())
                {
                    if (GetParameter("DuctW", ref text))
                    {
                        width = StringConvert.ToDouble(text);
                    }
                }
                else
                {
                    if (GetParameter("Duct_Phi", ref text))
                    {
                        width = StringConvert.ToDouble(text);
                    }
                }

                // The top inside point lies half that width against the end's Normal, on the same
                // side as the top outside point.
                var v1 = chainedItem.Normal * width * 0.5;
                var ret = chainedItem.Point - v1;
                GC.KeepAlive(this);
                return ret;
            }
            var ret2 = Point.Empty;
            GC.KeepAlive(this);
            return ret2;
        }

        /// <summary>
        /// 下辺的寸法の座標を取得する
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public Point get_BottomPointInSide(short no)
        {
            string text = null;
            var chainedItem = items[no];
            if (items != null)
            {
                text = null;
                var width = 0.0;
                if (chainedItem.Size.IsRectDuctCategory())
                {
                    if (GetParameter("DuctW", ref text))
                    {
                        width = StringConvert.ToDouble(text);
                    }
                }
                else
                {
                    if (GetParameter("Duct_Phi", ref text))
                    {
                        width = StringConvert.ToDouble(text);
                    }
                }
                // The bottom inside point lies half the duct width along the end's Normal.
                var v1 = chainedItem.Normal * width * 0.5;
                var ret = chainedItem.Point + v1;
                GC.KeepAlive(this);
                return ret;
            }
            var ret2 = Point.Empty;
            GC.KeepAlive(this);
            return ret2;
        }

        /// <summary>
        /// 左辺的寸法の座標を取得する
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public Point get_LeftPointInSide(short no)
        {
            string text = null;
            var chainedItem = items[no];
            if (items != null)
            {
                text = null;
                var width = 0.0;
                if (chainedItem.Size.IsRectDuctCategory())
                {
                    // Left and right inside points use duct H for rectangular-category ends and
                    // the diameter otherwise.
                    if (GetParameter("DuctH", ref text))
                    {
                        width = StringConvert.ToDouble(text);
                    }
                }
                else
                {
                    if (GetParameter("Duct_Phi", ref text))
                    {
                        width = StringConvert.ToDouble(text);
                    }
                }
                // The left inside point lies half the size along YVector.
                var v1 = chainedItem.YVector * width * 0.5;
                var ret = chainedItem.Point + v1;
                GC.KeepAlive(this);
                return ret;
            }
            var ret2 = Point.Empty;
            GC.KeepAlive(this);
            return ret2;
        }

        /// <summary>
        /// 右辺的寸法の座標を取得する
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public Point get_RightPointInSide(short no)
        {
            string text = null;
            var chainedItem = items[no];
            if (items != null)
            {
                text = null;
                var width = 0.0;
                if (chainedItem.Size.IsRectDuctCategory())
                {
                    if (GetParameter("DuctH", ref text))
                    {
                        width = StringConvert.ToDouble(text);
                    }
                }
                else
                {
                    if (GetParameter("Duct_Phi", ref text))
                    {
                        width = StringConvert.ToDouble(text);
                    }
                }
                // The right inside point lies half the size against YVector.
                var v1 = chainedItem.YVector * width * 0.5;
                var ret = chainedItem.Point - v1;
                GC.KeepAlive(this);
                return ret;
            }
            var ret2 = Point.Empty;
            GC.KeepAlive(this);
            return ret2;
        }
        #endregion

        /*----------------------------------------------------------*/


        /// <summary>
        /// 名前が CAV
        /// </summary>
        public bool IsCAV()
        {
            // The type is decided only by an exact match on EntityTypeName. A name that is neither
            // VAV nor CAV makes both methods false, and code that branches on IsVAV alone then
            // treats it like a CAV.
            var ret = this.EntityTypeName == "Facility.AirVolume.CAV";
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 名前が VAV
        /// </summary>
        public bool IsVAV()
        {
            var ret = this.EntityTypeName == "Facility.AirVolume.VAV";
            GC.KeepAlive(this);
            return ret;
        }
        #endregion


        #region アクセス不能ベースプロパティ。それを扱う再ブログメソッド群

        /// <summary>
        /// 上辺線を決められた比率で分割した上辺的上の指定された座標を取得する(作図基準)
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public Point get_OnLineTop(short no, double position)
        {
            // Line.Lerp is given the right top corner first and the left top corner second;
            // CreateSearchPoints samples positions 0 and 1 to get the two ends of the line.
            var temp = get_LeftTopPoint(no);
            var ret = Line.Lerp(get_RightTopPoint(no), temp, position);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 下辺線を決められた比率で分割した下辺的上の指定された座標を取得する(作図基準)
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public Point get_OnLineBottom(short no, double position)
        {
            // The bottom edge joins the right bottom and left bottom corners of end no.
            var temp = get_LeftBottomPoint(no);
            var ret = Line.Lerp(get_RightBottomPoint(no), temp, position);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 右辺線を決められた比率で分割した右辺的上の指定された座標を取得する(作図基準)
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public Point get_OnLineRight(short no, double position)
        {
            // The right edge joins the right top and right bottom corners of end no.
            var temp = get_RightBottomPoint(no);
            var ret = Line.Lerp(get_RightTopPoint(no), temp, position);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 左辺線を決められた比率で分割した左辺的上の指定された座標を取得する(作図基準)
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.IndexerName("OnLineLeft")]
        public Point this[short no, double position]
        {
            get
            {
                // Exposed as an indexer named OnLineLeft, it joins the left top and left bottom
                // corners; GetParameter and CreateSearchPoints reach it as this[no, position].
                var temp = get_LeftBottomPoint(no);
                var ret = Line.Lerp(get_LeftTopPoint(no), temp, position);
                GC.KeepAlive(this);
                return ret;
            }
        }


        /// <summary>
        /// 中心高さ
        /// </summary>
        public double CenterHeight
        {
            get
            {
                // Center height is BasePoint's Z expressed relative to BaseFloorName.
                var refinedHeight = BasePoint;
                return GetReviceHeightFromFloor(refinedHeight.Z, BaseFloorName);
            }
            set
            {
                // Like BottomHeight, the setter moves BasePoint along Normal by the height
                // difference; for example, going from 3000 to 3200 moves it by Normal*200.
                var heightDiff = CenterHeight;
                if (heightDiff != value)
                {
                    heightDiff = (value - heightDiff);
                    var upVector = Normal * heightDiff;
                    var movePoint = BasePoint + upVector;
                    BasePoint = movePoint;
                }
            }
        }
        #endregion



        /// <summary>
        /// この部品のバウンティングボックスを取得する
        /// </summary>
        /// <returns>バウンディングボックス</returns>
        public Box GetConnectableBox()
        {
            // The box is centred on the alignment point and oriented by Vector and Normal. Width
            // becomes the box width, Length its height and Thickness its depth, and
            // GetChainedItemAirVolume intersects a line with the faces of this box.
            Box box;

            box = new Box();
            var alignment = PartsAlignmentInfo;
            {
                box.Center = alignment.Point;
                box.Vector = Vector;
                box.Normal = Normal;
            }
            box.Width = Width;
            box.Height = Length;
            box.Depth = Thickness;

            return box;
        }

        /// <summary>
        /// 自身が子供クラスということを意識して、自分の長さをChainedItemに設定する
        /// </summary>
        /// <param name="item">長さを設定したいChainedItem</param>
        public void SetChainedItemLength(ChainedItem item)
        {
            // item.Project maps the body's alignment point onto the item, and the distance between
            // the two points becomes both the Length and the SingleLength of the item.
            var align = PartsAlignmentInfo;
            var ppt = item.Project(align.Point);
            align = PartsAlignmentInfo;
            var length = ppt.Distance(align.Point);
            item.Length = length;
            item.SingleLength = length;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 箱の面との交点からChainedItemを作成して返す
        /// </summary>
        /// <param name="box"></param>
        /// <param name="point"></param>
        /// <param name="vector"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        public ChainedItem GetChainedItemAirVolume(Box box, Point point, Point vector, ref Rectangle rect)
        {
            // Finds where the line through point along vector meets the box faces, and turns the
            // chosen hit into a new chained end. rect is an out value: on success it holds the
            // face used, and when nothing is hit it holds the last face tested.
            var PointArray_ = new PointArray();
            var RectArray_ = new List<Rectangle>();
            var temp = default(Point);

            // All six faces are tested. The first hit is kept, and a later hit is kept only when
            // it is at a different position, which matters when the line crosses an edge shared by
            // two faces. The loop stops once two distinct hits exist.
            for (int i = 0; i < 6; ++i)
            {
                rect = box.get_Plane(i);
                if (rect.GetCrossPoint(point, vector, ref temp))
                {
                    if (PointArray_.Count == 0)
                    {
                        PointArray_.Add(temp);
                        RectArray_.Add(rect);
                    }
                    else
                    {
                        var pt = PointArray_[0];
                        if (!Calc.IsNearZero(pt.Distance(temp)))
                        {
                            PointArray_.Add(temp);
                            RectArray_.Add(rect);
                            break;
                        }
                    }
                }
            }

            // The array is always created above, so only the hit count matters; with no hit the
            // method returns null.
            if (PointArray_ != null && PointArray_.Count != 0)
            {
                var item = new ChainedItem();

                // With a single hit, that point and face are used.
                if (PointArray_.Count == 1)
                {
                    item.Point = PointArray_[0];
                    rect = RectArray_[0];
                }
                else
                {
                    // With two hits, the reference is the box centre moved half Depth along
                    // Normal. The first hit is chosen when it lies ahead of that reference along
                    // vector, and the second otherwise.
                    var value = box.Normal * box.Depth * 0.5;
                    var pt1 = box.Center + value;
                    if ((PointArray_[0] - pt1).ComponentsOfVector(vector) > 0)
                    {
                        item.Point = PointArray_[0];
                        rect = RectArray_[0];
                    }
                    else
                    {
                        item.Point = PointArray_[1];
                        rect = RectArray_[1];
                    }
                }

                // The new end starts unconnected, with empty connection, insert and pipe type
                // names, facing along the face normal.
                item.ConnectEnd = false;
                item.ConnectTypeName = "";
                item.InsertTypeName = "";
                item.PipeTypeName = "";
                item.Vector = rect.Normal;

                var value2 = box.Normal * box.Depth * 0.5;
                var value3 = box.Center + value2;
                // If the face centre lies behind the reference point along the face normal, the
                // end's vector is reversed, so the vector always points from the reference point
                // toward the face.
                var val = (rect.Center - value3).ComponentsOfVector(rect.Normal);
                if (val < 0)
                {
                    Point pttemp = -rect.Normal;
                    item.Vector = pttemp;
                }

                // The end Normal is the direction perpendicular to its vector that Vertical()
                // returns.
                var uvec = item.Vector.Vertical();
                item.Normal = uvec;

                // The hit is first pulled inside the face's edges, and only then is the end's
                // length computed, so the length uses the moved point.
                ReviceChainedItemCube(item, rect);
                SetChainedItemLength(item);

                return item;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 渡されたアイテムを角に行くか平面に対して垂直に移動させる
        /// </summary>
        /// <param name="item"></param>
        /// <param name="rect"></param>
        public void ReviceChainedItemCube(ChainedItem item, Rectangle rect)
        {
            // d1 and d2 are the end point's coordinates on the face, along its Vector and YVector,
            // measured from the face centre.
            double d1, d2;
            var vector = item.Point - rect.Center;
            d1 = vector.ComponentsOfVector(rect.Vector);
            d2 = vector.ComponentsOfVector(rect.YVector);

            double w, h;
            w = rect.Width * 0.5;
            h = rect.Height * 0.5;

            // Each coordinate is clamped to stay 10 units inside the face edge. For example, on a
            // 400 by 300 face the limits are 190 and 140, so d1 = 250 becomes 190 while d2 = -20
            // is kept.
            var wide = w - 10;
            var height = h - 10;

            if (w < 10) d1 = 0;
            if (System.Math.Abs(d1) > wide)
            {
                if (d1 < 0) d1 = -wide;
                else d1 = wide;
            }

            if (rect.Height * 0.5 < 10) d2 = 0;
            if (System.Math.Abs(d2) > height)
            {
                if (d2 < 0) d2 = -height;
                else d2 = height;
            }

            // The point is rebuilt from the face centre and the clamped coordinates, so any offset
            // along the face normal is dropped and the result lies on the face plane.
            var v1 = rect.YVector * d2;
            var v2 = rect.Vector * d1;
            var pt = rect.Center + v2 + v1;
            item.Point = pt;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 一番近いアイテムを探して返す VAVCAV専用
        /// </summary>
        /// <param name="point"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        public short FindChainedItemCube(Point point, Point vector)
        {
            // On a hit, the new end gets an unused negative number and is registered through
            // UpdateChainedItem; 0 means no face was hit. Because the numbers are at most -1, they
            // never equal the fixed ends 1 and 2.
            var item = GetChainedItemCube(point, vector);
            if (item != null)
            {
                item.No = GetNewChainedItemNo();
                UpdateChainedItem(item);
                return item.No;
            }
            return 0;
        }

        /// <summary>
        /// 一番近いアイテムを探して返す VAVCAV専用
        /// </summary>
        public ChainedItem GetChainedItemCube(Point point, Point vector)
        {
            // The candidate end is computed against the body's connectable box, and the face it
            // lands on is discarded here.
            var box = GetConnectableBox();
            var rect = new Rectangle();

            return GetChainedItemAirVolume(box, point, vector, ref rect);
        }

        /// <summary>
        /// 0 以下がインデックスで重複がない値を取得する
        /// </summary>
        /// <returns></returns>
        public short GetNewChainedItemNo()
        {
            // Starts at -1 and steps downward until a number not used as a key is found; for
            // example, with keys 1, 2, -1 and -2 it returns -3. The for loop runs its body at most
            // once, and an empty collection returns -1 without testing.
            var no = (short)-1;
            for (int i = 0; i < items.Count; ++i)
            {
                while (items.ContainsKey((short)no))
                {
                    no--;
                    continue;
                }
                break;
            }
            GC.KeepAlive(this);
            return no;
        }

        #region Spider+
        #region プロパティ
        /// <summary>
        /// Spider+出力時の基準点
        /// </summary>
        public virtual Point DordeNoBasePoint
        {
            get
            {
                // External parts add ExternalBasePoint to BasePoint; all others report BasePoint
                // itself.
                var returnValue = Point.Empty;

                if (this.IsExternal)
                {
                    // 外のばあいはプロパティの値そのままは使用しない
                    Point externalBasePoint = this.ExternalBasePoint;
                    returnValue = BasePoint + externalBasePoint;
                }
                else
                {
                    returnValue = BasePoint;
                }

                return returnValue;
            }
        }
        #endregion

        #region メソッド

        /// <summary>
        /// Spider+へ出力する部材データを求めます。
        /// </summary>
        public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, Layout exportCurrentLayout, Viewport exportCurrentViewport)
        {
            // Only the Spreadsheet export type produces a row; any other type returns null.
            if (type != IDordeNoExport.DordeNoExportType.Spreadsheet)
            {
                return null;
            }

            // The 13 entries are, in order: GUID, name with a VAV or CAV prefix and the
            // appellation, parts code, air volume, base floor, room, paper X and Y, purpose code,
            // layer, kind, and the two direction components.
            var returned = new string[13];

            // GUID
            returned[0] = this.GUID;

            // 部材名
            if (this.IsVAV())
                returned[1] = "VAV " + this.GetAppellation();
            else
                returned[1] = "CAV " + this.GetAppellation();

            // 型番
            returned[2] = this.PartsCode;

            // 風量
            var airVolume = Calc.Round(StringConvert.ToDouble(this.GetParameter("AirVolume")), 2);
            // The air volume is parsed from the parameter text and rounded to two decimals before
            // it is written.
            returned[3] = airVolume.ToString();

            // 基準階
            returned[4] = this.BaseFloorName;

            // 対応室名
            returned[5] = this.GetParameter("DependZoneProperty____ROOM___");

            // 座標
            var paperHeight = Calc.Round(exportCurrentLayout.Size.Height, 2);

            // 基準点を印刷範囲と比較するのに使う図面単位にする
            var basePoint = BasePoint;
            // External parts use the same offset base point as DordeNoBasePoint.
            if (this.IsExternal)
            {
                // 外のばあいは外法での値を使用する
                Point externalBasePoint = this.ExternalBasePoint;
                basePoint = BasePoint + externalBasePoint;
            }

            // The point is converted to paper coordinates, and Y is flipped against the layout
            // paper height so it is measured down from the top edge; for example, paper height 297
            // and paper Y 100 give 197. Both values are rounded to two decimals.
            Point mmPoint = exportCurrentViewport.PointToPaper(basePoint);

            var ypt = paperHeight - mmPoint.Y;
            mmPoint.Y = ypt;

            var x = Calc.Round(mmPoint.X, 2);
            returned[6] = x.ToString();
            var y = Calc.Round(ypt, 2);
            returned[7] = y.ToString();

            // 利用目的
            returned[8] = this.GetPurposeCode();

            // レイヤ名
            returned[9] = this.LayerName;

            // 種類
            if (IsVAV())
                returned[10] = "VAV";
            else
                returned[10] = "CAV";

            // 方向
            var direction = Point.Empty;
            // Flow reversal is the parity of three switches: a purpose with reversed flow,
            // ReverseX in the alignment, and ReverseFlowDirectionDisplay. Any two of them cancel
            // each other.
            var reverse = false;
            var p = GetPurpose();
            if (p != null)
            {
                if (p.IsFlowReverse())
                    reverse = true;
            }
            if (PartsAlignmentInfo.ReverseX)
            {
                reverse = (reverse ? false : true);
            }
            if (ReverseFlowDirectionDisplay)
            {
                reverse = (reverse ? false : true);
            }
            if (reverse)
            {
                direction = -Vector;
            }
            else
            {
                direction = Vector;
            }
            // An empty direction leaves entries 11 and 12 null.
            if (!direction.IsEmpty())
            {
                var revisedDirection = new Point2D();
                // The direction is transformed into paper space and its Z is dropped. When
                // IsNearXY holds for the result, the reported direction is the 2D X unit vector;
                // otherwise it is normalised, rounded to two decimals, and its Y negated to match
                // the flipped paper Y.
                var mat = exportCurrentViewport.ToPaperMatrix;
                var val = direction * mat;
                val.Z = 0.0;
                if (val.IsNearXY())
                {
                    revisedDirection = Point2D.XVector;
                }
                else
                {
                    val.Normalize();
                    val.Round(2);
                    revisedDirection = new Point2D(val.X, -val.Y);
                }
                var val2 = revisedDirection.X;
                returned[11] = val2.ToString();
                var val3 = revisedDirection.Y;
                returned[12] = val3.ToString();
            }


            GC.KeepAlive(this);
            return returned;
        }
        #endregion
        #endregion

        /// <summary>
        /// プロパティウィンドウの部材断面を切り替え可能に。
        /// </summary>
        public override bool EnablePropertyShowSectionMark
        {
            get
            {
                // Switching the section mark in the property window is always disabled for this
                // entity.
                return false; // VAV中身が見えてしまうので基本見せてはいけない
            }
        }


        /// <summary>
        /// 向きを修正が必要か
        /// </summary>
        /// <returns>なしだったら何もせず帰ってくる</returns>
        protected override bool IsReviceChainedItemNormal()
        {
            // Always reports that chained end normals need correcting for this entity.
            return true;
        }

        /// <summary>
        /// 単線を表示するかどうか
        /// </summary>
        /// <returns></returns>
        public override bool IsShowSingleMark()
        {
            return true;
        }

        /// <summary>
        /// Vertical single-line display is never used for this entity.
        /// </summary>
        public override bool IsVerticalSingleDisp()
        {
            return false;
        }

        /// <summary>
        /// 複数のアイテムと結合したときに寸法の並びを入れ替えるかどうか
        /// 受ける側がオイン側なら変更できない
        /// オス側の情報を持って帰ってもう一度問い合わさないと
        /// </summary>
        /// <returns></returns>
        public override bool IsSizeSwap()
        {
            // Whether W and H are swapped is decided by chained end 1 alone, and without end 1
            // there is no swap. GetParameter and SetParameter use this to decide which data slot
            // holds the body width and which the thickness.
            var item = get_ChainedItem(1);
            if (item != null)
            {
                var ret = item.IsSizeSwap(item);
                GC.KeepAlive(this);
                return ret;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 記号部品下流のパスを得る
        /// パスがNULLの時があったので、気を付けること
        /// </summary>
        /// <returns></returns>
        public override string GetSymbolPartsPath()
        {
            // Design symbols use the base path unchanged. Other entities translate a non-empty
            // base path through GetPartsLanguageSymbolPartsPath; with no base path they fall back
            // to the built-in VAV or CAV paper symbol when VAVCAVPaperDisplay is set, and to an
            // empty string otherwise.
            if (IsDesignSymbol())
            {
                return base.GetSymbolPartsPath();
            }

            var path = base.GetSymbolPartsPath();
            if (!string.IsNullOrEmpty(path))
            {
                GC.KeepAlive(this);
                return GetPartsLanguageSymbolPartsPath(path);
            }

            if (SingleLineSetting.VAVCAVPaperDisplay)
            {
                return GetPartsLanguageSymbolPartsPath(GetPaperSymbolPath());
            }
            else
            {
                return "";
            }
        }

        #region 計装設備送風口の部材データを求める

        /// <summary>
        /// 計装設備送風口のパラメータ設定を行います
        /// </summary>
        /// <param name="item">CAVVAVアイテム</param>
        /// <returns>整形ダクト箇所の有無(特注の形かどうか)</returns>
        public static bool CEQDuct_SetParameter(CEQItem item)  //計装設備送風口
        {
            // Fills the duct parameters of an imported CEQ item for the two pairs of BECode values
            // handled here and returns true for them; any other code leaves the item unchanged and
            // returns false. Both branches also reset the facility base point, the main direction,
            // and the directions of connect items 0 and 1.
            var isSpecialType = false;

            var ceqDuct = item.Duct;
            var airVolume = item.Facility;

            // Codes 1603 and 1602 are handled as a round body: AirVolumeType is set true, and
            // width, thickness and diameter all receive the same side length.
            if (item.BECode == "1603" || item.BECode == "1602")
            {
                isSpecialType = true; //計装ダクトは全て形状特注扱いにする

                // The model number parameter is cleared in both branches.
                item.Duct.Parameters["型番"] = "";

                item.Duct.Parameters.set_Boolean("AirVolumeType", true);
                var connectItem = (CEQConnectItem[])item.Facility.ConnectItems;

                // The body length is the distance between connect items 0 and 1, rounded to two
                // decimals.
                item.Duct.Parameters.set_Double("AirVolumeLength", Calc.Round(connectItem[0].Point.Distance(connectItem[1].Point), 2));

                // The side length is DA plus twice TD; for example, DA 300 and TD 25 give 350.
                var sideLength = ceqDuct.ShapeDatas.get_Double("DA") + ceqDuct.ShapeDatas.get_Double("TD") * 2;

                //AirVolumeWidth AirVolumeThickness AirVolumeDiameterはそれぞれ縦横高さ同じとする
                item.Duct.Parameters.set_Double("AirVolumeWidth", sideLength);
                item.Duct.Parameters.set_Double("AirVolumeThickness", sideLength);
                item.Duct.Parameters.set_Double("AirVolumeDiameter", sideLength);

                //BX BY BZはそれぞれ奥行、幅、高さとする
                //Excelの並び順はBY → BZ → BXなので注意
                var controlDeviceX = ceqDuct.ShapeDatas.get_Double("BX");
                // BX, BY and BZ map to control device L, W and H, and are applied only when all
                // three are positive; otherwise ShowControlDevice is not set here.
                var controlDeviceY = ceqDuct.ShapeDatas.get_Double("BY");
                var controlDeviceZ = ceqDuct.ShapeDatas.get_Double("BZ");
                if (controlDeviceX > 0
                 && controlDeviceY > 0
                 && controlDeviceZ > 0)
                {
                    item.Duct.Parameters.set_Boolean("ShowControlDevice", true);
                    item.Duct.Parameters.set_Double("ControlDevice_CL", controlDeviceX);
                    item.Duct.Parameters.set_Double("ControlDevice_CW", controlDeviceY);
                    item.Duct.Parameters.set_Double("ControlDevice_CH", controlDeviceZ);
                }

                connectItem = (CEQConnectItem[])item.Facility.ConnectItems;
                // The base point is moved to the midpoint of the two connect points.
                var basePoint = (connectItem[0].Point + connectItem[1].Point) / 2.0;
                item.Facility.NodeBasePoint = basePoint;

                connectItem = (CEQConnectItem[])item.Facility.ConnectItems;
                // When the two connect points differ, the main vector becomes the unit direction
                // from item 0 to item 1; points that coincide keep the existing main vector.
                if (connectItem[1].Point != connectItem[0].Point)
                {
                    connectItem = (CEQConnectItem[])item.Facility.ConnectItems;
                    var vector = connectItem[1].Point - connectItem[0].Point;
                    var newMajorVector = vector.UnitVector();
                    item.Facility.MajorVector = newMajorVector;
                }

                // Connect item 0 faces against the main vector and connect item 1 along it, so
                // each faces away from the other.
                var dcVector = item.Facility.MajorVector * -1.0;
                item.Facility.ConnectItems[0].Vector = dcVector;
                var fac = item.Facility;
                fac.ConnectItems[1].Vector = fac.MajorVector;
            }
            else if (item.BECode == "0603"
                  || item.BECode == "0602")
            {
                // Codes 0603 and 0602 are handled as rectangular, and AirVolumeType is not touched
                // in this branch.
                isSpecialType = true; //計算ダクトは全て形状特注扱いにする

                item.Duct.Parameters["型番"] = "";

                var connectItem = (CEQConnectItem[])item.Facility.ConnectItems;

                item.Duct.Parameters.set_Double("AirVolumeLength", Calc.Round(connectItem[0].Point.Distance(connectItem[1].Point), 2));

                // The body sizes are the outer duct sizes plus twice the wall values: WA + 2*TW
                // and HA + 2*TH.
                var outerDiameter = ceqDuct.ShapeDatas.get_Double("WA");
                var thickness = ceqDuct.ShapeDatas.get_Double("TW");
                var height = ceqDuct.ShapeDatas.get_Double("HA");
                var verticalThinckness = ceqDuct.ShapeDatas.get_Double("TH");

                // When the main vector is not vertical and the minor vector is, the HA side
                // becomes Width and the WA side Thickness; otherwise the two are swapped. For
                // example, WA 500, TW 20, HA 300 and TH 20 give Width 340 and Thickness 540 in the
                // first case.
                if (!item.Facility.MajorVector.IsParallel(Point.ZVector) && item.Facility.MinorVector.IsParallel(Point.ZVector))
                {
                    item.Duct.Parameters.set_Double("AirVolumeWidth", verticalThinckness * 2 + height);
                    item.Duct.Parameters.set_Double("AirVolumeThickness", thickness * 2 + outerDiameter);
                }
                else
                {
                    item.Duct.Parameters.set_Double("AirVolumeThickness", verticalThinckness * 2 + height);
                    item.Duct.Parameters.set_Double("AirVolumeWidth", thickness * 2 + outerDiameter);
                }

                //BX BY BZはそれぞれ奥行、幅、高さとする
                //Excelの並び順はBY → BZ → BXなので注意
                var controlDeviceX = ceqDuct.ShapeDatas.get_Double("BX");
                var controlDeviceY = ceqDuct.ShapeDatas.get_Double("BY");
                var controlDeviceZ = ceqDuct.ShapeDatas.get_Double("BZ");
                if (controlDeviceX > 0
                 && controlDeviceY > 0
                 && controlDeviceZ > 0)
                {
                    item.Duct.Parameters.set_Boolean("ShowControlDevice", true);
                    item.Duct.Parameters.set_Double("ControlDevice_CL", controlDeviceX);
                    item.Duct.Parameters.set_Double("ControlDevice_CW", controlDeviceY);
                    item.Duct.Parameters.set_Double("ControlDevice_CH", controlDeviceZ);
                }

                connectItem = (CEQConnectItem[])item.Facility.ConnectItems;
                var basePoint = (connectItem[0].Point + connectItem[1].Point) / 2.0;
                item.Facility.NodeBasePoint = basePoint;

                connectItem = (CEQConnectItem[])item.Facility.ConnectItems;
                if (connectItem[1].Point != connectItem[0].Point)
                {
                    connectItem = (CEQConnectItem[])item.Facility.ConnectItems;
                    var vector = connectItem[1].Point - connectItem[0].Point;
                    var newMajorVector = vector.UnitVector();
                    item.Facility.MajorVector = newMajorVector;
                }

                var dcVector = item.Facility.MajorVector * -1.0;
                item.Facility.ConnectItems[0].Vector = dcVector;
                var facility = item.Facility;
                facility.ConnectItems[1].Vector = facility.MajorVector;
            }
            return isSpecialType;
        }

        /// <summary>
        /// 記号部品がない場合は実寸で単線表示する
        /// </summary>
        public override bool IsRealSizeSingle()
        {
            // Real-size single-line drawing is used exactly when no symbol part item is found.
            return GetSymbolPartsItem() == null;
        }

        #endregion
        #region 寸法
        /// <summary>
        /// 基準高さからの高さを得る
        /// </summary>
        /// <param name="heightBase">基準位置</param>
        /// <param name="height">基準高さ</param>
        /// <returns>高さ</returns>
        public override double GetBaseHeight(int heightBase, double height)
        {
            // Converts a height measured to a chosen reference (bottom, floor surface, top, with
            // or without insulation) into the Z of BasePoint that yields it. heightOffset is -1
            // for bottom references, 1 for floor surface and top references, and 0 for any other
            // code; insulation is added only for the WithInsulation codes.
            var heightOffset = 0.0;
            var insulation = 0.0;

            switch (heightBase)
            {
                case (int)HeightBaseCode.Bottom:
                    heightOffset = -1.0;
                    break;
                case (int)HeightBaseCode.FloorSurface:
                    heightOffset = 1.0;
                    break;
                case (int)HeightBaseCode.Top:
                    heightOffset = 1.0;
                    break;
                case (int)HeightBaseCode.TopWithInsulation:
                    heightOffset = 1.0;
                    insulation = InsulationThickness;
                    break;
                case (int)HeightBaseCode.BottomWithInsulation:
                    heightOffset = -1.0;
                    insulation = InsulationThickness;
                    break;
            }

            // Without chained ends the input height is returned unchanged.
            if (ChainedItems != null && ChainedItems.Count > 0)
            {
                var isConn = false;
                var isConnCircle = false;
                var isConnRange = false;

                var connHeightMax = 0.0;
                var connHeightMin = 0.0;

                var circleHeight = BasePoint.Z;
                var rangeHeight = BasePoint.Z;

                // Each end is classed by its vector: vertical when it has no XY length, horizontal
                // when it has no Z, and slanted otherwise.
                foreach (ChainedItem item in ChainedItems.Dictionary.Values)
                {
                    var setHeight = 0.0;
                    if (Calc.IsNearZero(item.Vector.LengthXY()))
                    {
                        // 垂直の場合
                        setHeight = item.Point.Z;
                        // Vertical ends track the highest and lowest end point Z, and the first
                        // such end sets both.
                        if (!isConn || connHeightMax < setHeight)
                            connHeightMax = setHeight;

                        if (!isConn || connHeightMin > setHeight)
                            connHeightMin = setHeight;

                        isConn = true;
                    }
                    else if (Calc.IsNearZero(item.Vector.Z))
                    {
                        // 水平の場合
                        var h = (Width * 0.5 + insulation) * heightOffset;

                        // For horizontal and slanted ends, the end point is moved half Width plus
                        // insulation along LUVector, turned upward and signed by heightOffset, so
                        // a top reference rises and a bottom reference drops.
                        var v = item.LUVector;
                        if (v.Z < 0.0)
                            h = -h;

                        var v2 = item.LUVector * h;
                        Point chainPoint = item.Point + v2;
                        // Top references keep the highest such point and bottom references the
                        // lowest. With heightOffset 0 the value stays at BasePoint.Z, so the final
                        // result equals the input height.
                        if (heightOffset > 0.0)
                        {
                            if (!isConnRange || rangeHeight < chainPoint.Z)
                                rangeHeight = chainPoint.Z;
                        }
                        if (heightOffset < 0.0)
                        {
                            if (!isConnRange || rangeHeight > chainPoint.Z)
                                rangeHeight = chainPoint.Z;
                        }
                        isConnRange = true;
                    }
                    else
                    {
                        // 斜めの場合
                        var h = (Width * 0.5 + insulation) * heightOffset;

                        // Slanted ends follow the same rule as horizontal ones, but they are
                        // collected separately in circleHeight.
                        var v = item.LUVector;
                        if (v.Z < 0.0)
                            h = -h;

                        var v2 = item.LUVector * h;
                        Point chainPoint = item.Point + v2;
                        if (heightOffset > 0.0)
                        {
                            if (!isConnCircle || circleHeight < chainPoint.Z)
                                circleHeight = chainPoint.Z;
                        }
                        if (heightOffset < 0.0)
                        {
                            if (!isConnCircle || circleHeight > chainPoint.Z)
                                circleHeight = chainPoint.Z;
                        }
                        isConnCircle = true;
                    }
                }

                // 垂直よりも水平が優先
                if (isConnRange)
                {
                    // Horizontal ends win over slanted ones, and slanted over vertical. The result
                    // shifts BasePoint.Z by the gap between the wanted height and the reference;
                    // for example, BasePoint.Z 3000, a horizontal top at 3200 and a wanted 3500
                    // give 3300.
                    GC.KeepAlive(this);
                    var p = BasePoint;
                    return p.Z + (height - rangeHeight);
                }
                else if (isConnCircle)
                {
                    var p = BasePoint;
                    return p.Z + (height - circleHeight);
                }
                else if (isConn)
                {
                    // With only vertical ends, top references use the highest end, bottom
                    // references the lowest, and any other code the midpoint of the two.
                    if (heightOffset > 0.0)
                    {
                        var p = BasePoint;
                        return p.Z + (height - connHeightMax);
                    }

                    if (heightOffset < 0.0)
                    {
                        var p = BasePoint;
                        return p.Z + (height - connHeightMin);
                    }

                    var pt = BasePoint;
                    return pt.Z + (height - (connHeightMax + connHeightMin) * 0.5);
                }
            }
            GC.KeepAlive(this);

            return height;
        }
        #endregion





        public override bool IsUseT16()
        {
            return false;
        }


        /// <summary>
        /// 施工寸法表テキストを作成する
        /// </summary>
        public override string FabricateDuctUnitSizeText
        {
            get
            {
                // Builds the fabrication size text from parameter strings: "<diameter>φ×<length>L"
                // for a spiral-circle body, such as "600φ×450L", and
                // "<width>×<thickness>×<length>L" otherwise. An empty string is returned if any
                // lookup fails.
                string ret_1 = null;
                string w = null;
                string h = null;
                string x = null;
                string l = null;

                if (IsSpiralDuctCircleType)
                {
                    if ((GetParameter("AirVolumeDiameter", ref ret_1) == false) || (GetParameter("AirVolumeLength", ref l) == false))
                    {
                        return "";
                    }
                    x = "L";
                    h = "×";
                    var res = ret_1 + "φ" + h + l + x;

                    GC.KeepAlive(this);
                    return res;
                }
                else
                {
                    if ((GetParameter("AirVolumeWidth", ref w) == false) || (GetParameter("AirVolumeThickness", ref h) == false) || (GetParameter("AirVolumeLength", ref l) == false))
                    {
                        return "";
                    }
                    x = "L";
                    var times = "×";
                    var res = w + times + h + times + l + x;
                    GC.KeepAlive(this);
                    return res;
                }
            }
        }

        /// <summary>
        /// 施工寸法表テキストを作成する
        /// </summary>
        public override string GetFabricateSizeText()
        {
            // Unlike FabricateDuctUnitSizeText, this always uses the diameter form whatever
            // IsSpiralDuctCircleType is, and falls back to the base text only when a lookup fails.
            string ret_1 = null;
            string h = null;
            string x = null;
            string l = null;

            if ((GetParameter("AirVolumeDiameter", ref ret_1) == false) || (GetParameter("AirVolumeLength", ref l) == false))
            {
                GC.KeepAlive(this);
                return base.GetFabricateSizeText();
            }
            x = "L";
            h = "×";
            var res = ret_1 + "φ" + h + l + x;
            GC.KeepAlive(this);
            return res;
        }


        /// <summary>
        /// 施工図単体ダクト計算書に渡すクラスを返す
        /// このクラスは挙動のみを定義すればよい
        /// </summary>
        public override FabricateDuctUnit GetFabricateDuctUnit()
        {
            // Returns a new FabricateDuctUnitOfAirVolume wrapping this entity on every call.
            return new FabricateDuctUnitOfAirVolume(this);
        }

        /// <summary>
        /// 品種データのエクセル書き出しを防止している物を返す
        /// </summary>
        /// <returns></returns>
        public override List<Tuple<string, string, string>> GetFabricateDuctExportValues_PartsInfos()
        {
            // Each tuple holds a label, a code and a display text.
            var list = new List<Tuple<string, string, string>>();

            //Itemのデータ

            //部材IDは0なら***に置き換え
            var id = "***";

            // The parts ID is "210" for a VAV, "211" for a CAV, and "***" for any other type name.
            if (IsVAV())
            {
                id = "210";
            }
            else if (IsCAV())
            {
                id = "211";
            }

            list.Add(new Tuple<string, string, string>("部材ID", id, EntityName));     //部材ID
            list.Add(new Tuple<string, string, string>("形状", "0", "なし")); //形状

            // Orientation uses the direction perpendicular to end 1's vector: a YVector component
            // along it of zero or more is reported as left (L), and a negative one as right (R).
            var normal = get_ChainedItem(1).Vector.Vertical();
            if (Point.ComponentsOfVector(YVector, normal) >= 0)
            {
                //向き
                list.Add(new Tuple<string, string, string>("向き", "L", "左向き")); //向き
            }
            else
            {
                //向き
                list.Add(new Tuple<string, string, string>("向き", "R", "右向き")); //向き
            }
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// 品種データのエクセル書き出しを防止している物を返す
        /// </summary>
        /// <returns></returns>
        public override List<Tuple<string, string, string>> GetFabricateDuctExportValues_Parameters()
        {
            // W and H come from chained end 1's size values, while BW is Thickness and BH is
            // Width.
            var list = new List<Tuple<string, string, string>>();

            //Parameterのデータ

            //W H BW BH L CW CH CL
            list.Add(new Tuple<string, string, string>("W", get_ChainedItem(1).Size.Value1.ToString(), ""));   //風量アウトサイドW
            list.Add(new Tuple<string, string, string>("H", get_ChainedItem(1).Size.Value2.ToString(), "")); //風量アウトサイドH
            list.Add(new Tuple<string, string, string>("BW", Thickness.ToString(), ""));                          //本体の厚さ
            list.Add(new Tuple<string, string, string>("BH", Width.ToString(), ""));                              //本体の幅
            list.Add(new Tuple<string, string, string>("L", Length.ToString(), ""));                            //本体の長さ

            //計器
            list.Add(new Tuple<string, string, string>("CW", ControlDeviceW.ToString(), ""));    //計器の幅
            // The control device sizes are listed whether or not IsControlDeviceSize is set.
            list.Add(new Tuple<string, string, string>("CH", ControlDeviceH.ToString(), ""));    //計器の高さ
            list.Add(new Tuple<string, string, string>("CL", ControlDeviceL.ToString(), ""));    //計器の長さ
            GC.KeepAlive(this);
            return list;
        }



        /// <summary>
        /// チェインアイテムがない場合のみ作成する
        /// </summary>
        public override void CreateChainedItem()
        {
            // Chained ends are created only when none exist, so existing ends, including any extra
            // negative-numbered ones, are kept.
            if (items == null || items.Count == 0)
            {
                base.CreateChainedItem();
            }
        }


        #region プリメティブ

        /// <summary>
        /// ベース。形状実体を作図する上でプリメティブを返す。
        /// </summary>
        /// <param name="drawingSurface">作図相手</param>
        /// <returns>プリメティブ</returns>
        public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface, ref ContainerNode thisNode)
        {
            // Returns the drawing for a surface: a placeholder point, a symbol mark, a real-size
            // single-line body, or the full double-line body, depending on the single-line
            // settings and the view direction.
            Container container = null;
            var marked = false;
            // rev is the parity of reversed purpose flow, ReverseX and
            // ReverseFlowDirectionDisplay, the same rule as the DordeNo export; it flips the flow
            // arrows and the symbol direction.
            var rev = false;
            ValleLia.Primitives.Primitives prims;

            var purposeItem = GetPurpose();

            if (purposeItem != null)
            {
                if (purposeItem.IsFlowReverse())
                    rev = true;
            }

            if (PartsAlignmentInfo.ReverseX)
            {
                rev = (rev ? false : true);
            }
            if (ReverseFlowDirectionDisplay)
            {
                rev = (rev ? false : true);
            }

            // End 1 is read once here and used only to decide whether a centre line is added in
            // double-line mode.
            var childItem = ChainedItems[1];
            {
                if (canSingleDepiction(drawingSurface))
                {
                    // A hidden single line still yields a dummy point at BasePoint instead of an
                    // empty result.
                    if (get_SingleHide(drawingSurface.ViewportID))
                    {
                        prims = new ValleLia.Primitives.Primitives();

                        var point = BasePoint;
                        var key = "DummyPoint";
                        prims.Add(key, GetDummyPointPrimitive(point));

                        GC.KeepAlive(this);
                        return prims;
                    }
                    else
                    {
                        var marks = new ValleLia.Primitives.Primitives();

                        // In symbol mode, when the body axis is parallel to world Z transformed by
                        // TransformReverseMatrix and the entity is not a design symbol, only a
                        // dummy point is drawn.
                        if (IsRealSizeSingle() == false)
                        {
                            var transMat = drawingSurface.TransformReverseMatrix;
                            var rejectVec = Point.ZVector * transMat;

                            if (Vector.IsParallel(rejectVec) && !IsDesignSymbol())
                            {
                                var mkPoint = BasePoint;
                                var mkKey = "DummyPoint";
                                marks.Add(mkKey, GetDummyPointPrimitive(mkPoint));
                                GC.KeepAlive(this);
                                return marks;
                            }
                            var align = PartsAlignmentInfo;
                            if (rev == true)
                            {
                                // For reversed flow the symbol's alignment vector is negated, so
                                // the mark points the other way.
                                align.Vector *= -1.0;
                            }

                            var symbolPart = GetSymbolPartsItem();
                            if (symbolPart != null)
                            {
                                // A symbol part with no parts and no property data draws the
                                // question mark primitives, as does a missing symbol part.
                                if (symbolPart.Parts.Count != 0 || !symbolPart.IsEmptyPropertyDatas())
                                {
                                    // GetMarkPoint may also set container, thisNode and marked.
                                    // The interpolation factor is computed only when no mark was
                                    // placed, and otherwise stays 1.
                                    var markPoint = GetMarkPoint(drawingSurface, ref container, ref thisNode, ref marked);
                                    align.Point = markPoint;

                                    var markItp = 1.0;
                                    if (!marked)
                                    {
                                        markItp = GetMarkInterpolater(drawingSurface, ref container, ref thisNode);
                                    }

                                    // When the mark is too small at this scale, it is replaced by
                                    // a dummy point at the mark position.
                                    if (IsHideMarkScale(drawingSurface, markItp))
                                    {
                                        var mk = new ValleLia.Primitives.Primitives();
                                        var mkKey = "DummyPoint";
                                        mk.Add(mkKey, GetDummyPointPrimitive(align.Point));

                                        GC.KeepAlive(this);
                                        return mk;
                                    }
                                    else
                                    {
                                        // The symbol scale is the mark scale divided by
                                        // TransformScale and multiplied by the interpolation
                                        // factor; for example, mark scale 1, TransformScale 0.01
                                        // and factor 1 give 100.
                                        var ts = 1.0 / drawingSurface.TransformScale;
                                        align.Scale = GetMarkScale(drawingSurface) * ts * markItp;
                                        align.ScaleX = SingleScaleX;
                                        align.ScaleY = SingleScaleY;
                                        align.ScaleZ = SingleScaleZ;

                                        marks = symbolPart.GetPrimitives(align, ValueParameter, drawingSurface);
                                    }
                                }
                                else
                                {
                                    GC.KeepAlive(this);
                                    return GetQuestionPrimitives(drawingSurface);
                                }
                            }
                            else
                            {
                                GC.KeepAlive(this);
                                return GetQuestionPrimitives(drawingSurface);
                            }
                        }
                        else
                        {
                            // Real-size single-line mode draws the body itself with isSingle true,
                            // which leaves out the flanges and the control device.
                            marks = GetPrimitivesDouble(drawingSurface, rev, true);
                        }

                        // With UseSolidLineValve set, every returned primitive gets pen pattern 1.
                        if (SingleLineSetting.UseSolidLineValve)
                        {
                            if (marks != null)
                            {
                                if (marks.Count > 0)
                                {
                                    foreach (Primitive mark in marks.Values)
                                    {
                                        mark.SetPenPattern(1);
                                    }
                                }
                            }
                        }

                        GC.KeepAlive(this);
                        return marks;
                    }
                }
                else
                {
                    prims = new ValleLia.Primitives.Primitives();
                    // Double-line mode draws the full body, and a centre line is added only when
                    // end 1 exists and is not in the rectangular category.
                    var show01 = GetPrimitivesDouble(drawingSurface, rev, false);
                    if (childItem != null && childItem.Size.IsRectDuctCategory() == false)
                    {
                        GetCenterLinePrimitives(show01, drawingSurface);
                    }
                    return show01;
                }
            }
        }

        /// <summary>
        /// ノードなしで形状実体のプリメティブを返す
        /// </summary>
        public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            // Overload without a node: a null node is passed by ref, and the result is returned as
            // is.
            ContainerNode c = null;
            return GetPrimitives(drawingSurface, ref c);
        }
        #endregion

        /// <summary>
        /// ベースの近寄りチェインアイテムを探す箇所の再ブログメソッド
        /// </summary>
        /// <param name="point"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        public override short FindAndCreateChainedItem(Point point, Point vector)
        {
            // Replaces the base search with the box-face search. A hit becomes a new end with an
            // unused negative number, and 0 means no hit.
            var item = GetChainedItemCube(point, vector);
            if (item != null)
            {
                item.No = GetNewChainedItemNo();
                UpdateChainedItem(item);
                return item.No;
            }
            return 0;
        }


        /// <summary>
        /// 幾何比較を動作させないために再ブログする
        /// </summary>
        /// <param name="vector"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public override ChainedItem GetChainedItem(Point point, Point vector)
        {
            // Returns the box-face candidate instead of the base geometric comparison; the result
            // is not registered as a chained end.
            return GetChainedItemCube(point, vector);
        }

        /*----------------------------------------------------------------*/
        #region CEQの出力
        /// <summary>
        /// CEQダクトフォーマットを返す
        /// </summary>
        /// <param name="ceqFile">ファイル情報</param>
        /// <returns></returns>
        public override string[] GetCEQFormat(CEQExportFile ceqFile)
        {
            // Builds the CEQ duct row on top of the base row and writes indexes 4 to 36, so the
            // base row must hold at least 37 entries. A null base row stops the export with null.
            var listValue = GetCEQFormatBase(ceqFile);
            if (listValue == null)
            {
                return (null);
            }

            // 片方が矩形ダクトかどうか
            // ※ 現在の仕様ではどちらかを指定するので、ここでは矩形ダクトかどうかのみで判定する。
            var chain = GetCEQExportChains(ceqFile);

            // Only the purpose's flow reversal swaps chains 1 and 2 here; ReverseX and
            // ReverseFlowDirectionDisplay are not considered.
            var purpose = GetPurpose();
            if (purpose != null && purpose.IsFlowReverse())
            {
                var sChain = chain[1];
                chain[1] = chain[2];
                chain[2] = sChain;
            }

            //--- 形状 ------
            //shape	EQDCT_SHAPE
            if (chain[1].Item.Size.Type == SizeType.RectDuct)
            {	// 矩形ダクト
                // A rectangular first chain writes shape codes "6" and "2" for a CAV, or "6" and
                // "3" for a VAV; with any other type name, indexes 4 and 5 keep their base values.
                var entityType = "Facility.AirVolume.CAV";
                if (EntityType == entityType)
                {	// CAV
                    listValue[4] = "6";	// 矩形ダクト型/2
                    listValue[5] = "2";	// VAV・CAV型/2
                }
                else
                {
                    var entityType2 = "Facility.AirVolume.VAV";
                    if (EntityType == entityType2)
                    {	// VAV
                        listValue[4] = "6";	// 矩形ダクト型/3
                        listValue[5] = "3";	// VAV・CAV型/3
                    }
                }

                //----WA------	WA
                //----HA------	HA
                //--- NA=－------	NA
                //--- NB=－------	NB
                //----TW------	TW
                //--- TH=－------	TH
                //--- AK=－------	AK
                //--- BK=－------	BK
                //寸法を整える
                var itemW = chain[1].Item.Size.W;
                var itemH = chain[1].Item.Size.H;
                // When the body Normal is not parallel to the chain end's Normal, duct W and H are
                // exchanged before they are written.
                if (Normal.IsParallel(chain[1].Item.Normal) == false)
                {
                    itemW = chain[1].Item.Size.H;
                    itemH = chain[1].Item.Size.W;
                }

                listValue[6] = "WA=" + itemW;
                listValue[7] = "HA=" + itemH;
                listValue[8] = "NA=0";
                listValue[9] = "NB=0";
                // TW and TH are half the difference between the body size and the duct size; for
                // example, Thickness 450 with duct W 300 gives TW 75, and Width 400 with duct H
                // 200 gives TH 100.
                var tw = (Thickness - itemW) * 0.5;
                listValue[10] = "TW=" + tw;
                var th = (Width - itemH) * 0.5;
                listValue[11] = "TH=" + th;
                // Control device sizes are written only when IsControlDeviceSize is set; otherwise
                // BX, BY and BZ are 0.
                if (IsControlDeviceSize)
                {
                    listValue[12] = "BX="+ControlDeviceL;
                    listValue[13] = "BY="+ControlDeviceW;
                    listValue[14] = "BZ="+ControlDeviceH;
                }
                else
                {
                    listValue[12] = "BX=0";
                    listValue[13] = "BY=0";
                    listValue[14] = "BZ=0";
                }

                listValue[15] = "BOX=0";
                listValue[16] = "BOZ=0";
            }
            else
            { // 矩形以外のダクト
                //--- 形状 ------
                //shape	EQDCT_SHAPE
                var entityType = "Facility.AirVolume.CAV";
                // Non-rectangular first chains use shape code "16", with "2" for a CAV or "3" for
                // a VAV.
                if (EntityType == entityType)
                {	//CAV
                    listValue[4] = "16";	// 丸ダクト型/2
                    listValue[5] = "2";	// VAV・CAV型/2
                }
                else
                {
                    var entityType2 = "Facility.AirVolume.VAV";
                    if (EntityType == entityType2)
                    {	//VAV
                        listValue[4] = "16";	// 丸ダクト型/3
                        listValue[5] = "3";	// VAV・CAV型/3
                    }
                }


                //--- DA=－------	DA
                //--- NA=－------	NA
                //--- NB=－------	NB
                listValue[6] = "DA=" + chain[1].Item.Size.Value1;
                // DA is the first chain's Value1. This layout has no W, H or TH keys, and indexes
                // 15 and 16 are set to "0" at its end.
                listValue[7] = "NA=0";
                listValue[8] = "NB=0";

                // TD is half the gap between the larger of Width and Thickness and DA, and equal
                // sizes use Thickness. For example, Width 600, Thickness 500 and DA 400 give TD
                // 100.
                double wh;
                // 幅と厚み、大きいと方をサイズとする
                if (Width > Thickness)
                {
                    wh = (Width - chain[1].Item.Size.Value1) / 2;
                }
                else
                {
                    wh = (Thickness - chain[1].Item.Size.Value1) / 2;
                }
                listValue[9] = "TD=" + wh;
                if (IsControlDeviceSize)
                {
                    listValue[10] = "BX="+ControlDeviceL;
                    listValue[11] = "BY="+ControlDeviceW;
                    listValue[12] = "BZ="+ControlDeviceH;
                }
                else
                {
                    listValue[10]="BX=0";
                    listValue[11]="BY=0";
                    listValue[12]="BZ=0";
                }

                listValue[13] = "BOX=0";
                listValue[14] = "BOZ=0";
                listValue[15] = "0";
                listValue[16] = "0";
            }

            //--- 補正量 ------
            listValue[17] = "0";
            // Indexes 17 to 21 are the correction amounts, all written as zero.
            listValue[18] = "0";
            listValue[19] = "0";
            listValue[20] = "0";
            listValue[21] = "0";

            //--- 部材のデータ(15.5で追加) --
            listValue[22] = GetCEQFormatDuctIntegratedInfo(ceqFile);	//FACILITY属性
            listValue[23] = GetCEQFormatDuctMaterial(ceqFile);		//材料

            //savevent
            listValue[24] = "";			//EQDCT_SAVEVENT

            //--- 単線の設定 ------
            //single	EQDCT_SINGLE
            var viewportId = ceqFile.ViewportID;
            // The single-line code depends on the file version and on the viewport of the export.
            var singleCode = GetCEQSingleCode(ceqFile.FileVersion, viewportId);
            listValue[25] = singleCode;

            //--- 座標 ------
            //end01	EQDCT_END01/2
            //end02	EQDCT_END02/3
            listValue[26] = GetCEQPoint(ceqFile, chain[1].Item.Point);
            // Index 26 is the first chain's point, and indexes 27 and 28 are the two chain
            // records.
            listValue[27] = GetCEQFormatChains(ceqFile, chain[1]);
            listValue[28] = GetCEQFormatChains(ceqFile, chain[2]);

            //--- 継手の数値を記入 ------
            //joint1	EQDCT_JOINT1/2
            //joint2	EQDCT_JOINT2/3
            listValue[29] = "0";
            listValue[30] = "0";

            //methodvec	
            var diffPoint = chain[2].Item.Point - chain[1].Item.Point;
            // The method vector is the unit direction from chain 1's point to chain 2's point, and
            // the perpendicular vector written next is this entity's YVector.
            var unitVector = diffPoint.UnitVector();
            listValue[31] = unitVector.ToCEQString();

            //perpvec	
            listValue[32] = YVector.ToCEQString();

            //--- 利用目的 ------
            //purppos		EQDCT_PURPOSE/2
            //purppos		EQDCT_PURPOSE/3
            listValue[33] = GetCEQPurposeCode(ceqFile);

            //風量
            var volume = this.AirVolume;
            // The air volume is written with plain ToString, unlike the rounded value in the
            // DordeNo export.
            listValue[34] = volume.ToString();

            //konpou	EQDCT_FITING/2
            //konpou	EQDCT_FITING/3
            var singleKonpou = "" + "," + "-1" + ",-1";

            var konpou1 = chain[1].Construction;
            var konpou2 = chain[2].Construction;

            // The fitting field is chain 1's construction, then chain 2's construction, then
            // ",-1,-1".
            var konpous = konpou1 + "," + konpou2 + singleKonpou;
            listValue[35] = konpous;

            //ng	EQDCT_NG
            listValue[36] = "0,0,0";

            GC.KeepAlive(this);
            return listValue;
        }

        /// <summary>
        /// CEQFormatChain再初期
        /// </summary>
        public override ContainerNode[] GetCEQNodes(ContainerNode node, bool isParent, ContainerNode nodeBefore, ref bool reverse)
        {
            // Ignores its arguments and returns the nodes of the CEQ node chains at keys 1 and 2.
            var chainList = GetCEQNodeChains();
            var retValue = new ContainerNode[2];
            retValue[0] = chainList[1].Node;
            retValue[1] = chainList[2].Node;

            return retValue;
        }

        /// <summary>
        /// ユーザの自由な操作で新設を行っているか何もあてがわれてないとみなされるかも
        /// </summary>
        public override bool IsCEQJunction()
        {
            // Always treated as a CEQ junction.
            return true;
        }


        /// <summary>
        /// 記号拡大率に指定している文字列を返す
        /// </summary>
        /// <returns>文字列</returns>
        public override string GetSymbolScaleKey()
        {
            // Key for the symbol scale setting, shared by VAV and CAV.
            return "VAV・CAV";
        }
        #endregion


        /// <summary>
        /// 静圧計算に必要な情報を取る
        /// Routeで参照を取っているので代入は禁止
        /// </summary>
        /// <param name="node">親ノード</param>
        /// <param name="beforeNode">移転前ノード</param>
        /// <param name="nextNode">子供ノード</param>
        /// <param name="reverseFlow">反転流れかどうか</param>
        /// <param name="results">静圧計算結果リスト</param>
        /// <returns>計算を実行するアイテムか？</returns>
        public override bool GetStaticPressureResults(ContainerNode node, ContainerNode beforeNode,
            ContainerNode nextNode, bool reverseFlow, StaticPressureResults results)
        {
            // The base call runs first and sets the type; results.ObjectType is then overwritten
            // with OTHER for this entity.
            base.GetStaticPressureResults(node, beforeNode, nextNode, reverseFlow, results); // SetTypeはこっち

            results.ObjectType = StaticPressureResults.ObjectTypes.OTHER;

            var result = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);
            result.ResultType = StaticPressureResult.ResultTypes.BUILDER_PARTS;

            // 形状文字列を作る
            string shapeType = "Rect";
            // The table key is "Rect" or "Circle", by end 1's category, followed by ObjectName;
            // for example, a circular VAV uses "CircleVAV". A missing table entry leaves the
            // coefficient as created.
            if (get_ChainedItem(1) != null && !get_ChainedItem(1).Size.IsRectDuctCategory())
            {
                shapeType = "Circle";
            }

            // 形状文字列をつなげる
            if (this.IsVAV())
            {
                result.ObjectName = "VAV";
            }
            else if (this.IsCAV())
            {
                result.ObjectName = "CAV";
            }
            shapeType += result.ObjectName;

            // 中身を入れていく
            var table = Application.CalculationTables.PressureLossCoefficients[shapeType];
            if (table != null)
                result.Coefficient = table.Value;

            // ラバーの座標保存
            var rubberFromField = GetStaticPressureResultRubberPointsForShapeTypeS(node, beforeNode, nextNode);
            // The rubber start and end points are stored only when at least two points come back.
            if (rubberFromField.Count >= 2)
            {
                Point s = rubberFromField[0];
                result.RubberS = s;

                Point e = rubberFromField[1];
                result.RubberE = e;
            }

            results.Add(result);
            GC.KeepAlive(this);
            // The result is always added, and true is returned.
            return true;
        }

        /// <summary>
        /// エンティティの種類
        /// </summary>
        public override string EntityType
        {
            get
            {
                // EntityType is the type name itself, which is what the VAV and CAV string
                // comparisons in this class test.
                return EntityTypeName;
            }
        }

        /// <summary>
        /// ツールチップに表示する文字列
        /// </summary>
        public override string ToolTipMessage
        {
            get
            {
                // In plan mode only the appended messages are shown. Otherwise a VAV or CAV shows
                // its base floor followed by its height with mm removed, prefixed with "+" when
                // non-negative; for example, "1F" and "2500" give "1F+2500".
                var message = "";
                if (!Application.PlanMode)
                {
                    if (IsVAV() || IsCAV())
                    {
                        var info = Application.PropertyInfos["Route.BaseFloorName"];
                        message = GetPropertyText(info);

                        info = Application.PropertyInfos["Route.Height"];
                        var heightText = GetPropertyText(info, "a").Replace("mm", "");
                        if (StringConvert.ToDouble(heightText) >= 0.0)
                            message = message + ("+" + heightText);
                        else
                            message = message + heightText;
                    }
                    // Any remaining mm units are stripped before the fabrication text is appended.
                    message = message.Replace("mm", "");
                    message = message + GetFabricateToolTipText();
                }
                message = message + GetAddToolTipMessage();
                // Debug information is added only when the extended info tooltip option is on.
                if (Application.PartsOptionSettings.ExtendedInfoToolTip)
                {
                    message = message + GetDebugToolTipMessage();
                }
                GC.KeepAlive(this);
                return message;
            }
        }

        /// <summary>
        /// 集計対象かどうか
        /// </summary>
        public override bool EnableAggregate
        {
            get
            {
                // Always counted in aggregation.
                return true;
            }
        }

        /// <summary>
        /// ダクトの形状種類
        /// </summary>
        public override string DuctShapeType
        {
            get
            {
                // Two rectangular ends give "角", two non-rectangular ends give "丸", and a mixed
                // pair gives "角丸"; null is returned when an end is missing.
                if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
                {
                    if (get_ChainedItem(1).Size.IsRectDuctType() && get_ChainedItem(2).Size.IsRectDuctType())
                    {
                        GC.KeepAlive(this);
                        return "角";
                    }
                    if (!get_ChainedItem(1).Size.IsRectDuctType() && !get_ChainedItem(2).Size.IsRectDuctType())
                    {
                        GC.KeepAlive(this);
                        return "丸";
                    }
                    return "角丸";
                }
                return null;
            }
        }

        /// <summary>
        /// 集計データを返す
        /// </summary>
        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            // The group key is VAV or CAV by type name, and null for any other name.
            string groupKey = null;
            if (EntityType == "Facility.AirVolume.VAV")
            {
                groupKey = "VAV";
            }
            else if (EntityType == "Facility.AirVolume.CAV")
            {
                groupKey = "CAV";
            }

            // When an aggregate file is given and does not list the group key, the entity is left
            // out and null is returned; a null file skips this filter.
            if (aggregateFile != null && !aggregateFile.ContainsGroupKey(groupKey))
            {
                GC.KeepAlive(this);
                return null;
            }

            // One record is produced per entity, with Value 1, so totals count units.
            var aggregateDatas = new AggregateData[1];
            var aggregate = new AggregateDataPipeDuct();
            aggregateDatas[0] = aggregate;

            aggregate.AssortGroup = this.GetAggregateGroupName(AggregateBunruiKey, AggregateGroupKey);

            var layer = FindLayer(this.LayerID);
            var layerName = "";
            if (layer != null)
                layerName = layer.Name;
            aggregate.Layer = layerName;

            aggregate.GroupKey = groupKey;
            aggregate.Item = AggregateMachineName;
            aggregate.Floor = BaseFloorAggregate;

            var purpose = GetPurpose();
            // Without a purpose, the system purpose and purpose read "未設定", the key is empty and
            // the order is 0.
            aggregate.SystemPurpose = (purpose == null) ? "未設定" : purpose.DisplayPurposeType;
            aggregate.Purpose = (purpose == null) ? "未設定" : purpose.Name;
            aggregate.PurposeKey = (purpose == null) ? "" : purpose.Category + "|" + purpose.PurposeType;
            aggregate.PurposeOrder = (purpose == null) ? 0 : Application.PurposeList.GetOrderIndex(purpose.Category, purpose.PurposeType);

            aggregate.Size = PartsSizeName();
            SetAggregateCustomPropertyZoneData(arg, aggregate);
            aggregate.FullID = PartsID.FullID;
            aggregate.Insulation = GetAggregateInsulation();
            aggregate.Value = 1.0;

            GC.KeepAlive(this);
            return aggregateDatas;
        }

        /// <summary>
        /// 複製を作成する
        /// </summary>
        public override DbEntity Clone()
        {
            // Builds a new instance and copies all state into it through Copy.
            var entity = new AirVolume();
            entity.Copy(this);
            return entity;
        }

        /// <summary>
        /// 他のエンティティから値をコピーする
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            // The base copy runs first, and this override then copies the three flags that exist
            // only in this class. A source that is not an AirVolume gets only the base copy.
            base.Copy(sourceEntity);
            var source = sourceEntity as AirVolume;
            if (source != null)
            {
                isSpiralDuctCircleType = source.isSpiralDuctCircleType;
                isAdjustAirVolumeSize = source.isAdjustAirVolumeSize;
                isControlDeviceSize = source.isControlDeviceSize;
            }
        }

        /// <summary>
        /// 読み込み
        /// </summary>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);

            var airVolumeType = false;
            // Each flag is overwritten only when its key is present, so a missing key keeps the
            // current value.
            if (reader.ReadBoolean("AirVolumeType", ref airVolumeType))
            {
                isSpiralDuctCircleType = airVolumeType;
            }

            var adjustAirVolumeSize = false;
            if (reader.ReadBoolean("AdjustAirVolumeSize", ref adjustAirVolumeSize))
            {
                isAdjustAirVolumeSize = adjustAirVolumeSize;
            }

            var controlDeviceSize = false;
            if (reader.ReadBoolean("IsControlDeviceSize", ref controlDeviceSize))
            {
                isControlDeviceSize = controlDeviceSize;
            }

            // The data slots are reset after base.Read, so whatever was in data is replaced by the
            // defaults: 1200 length, MaxPaperMarkSize width, 800 thickness, and control device
            // sizes 100, 100 and 150. A file without the Width key therefore gets
            // MaxPaperMarkSize.
            data = DuctParts.GetDataList(new object[] { 1200.0, MaxPaperMarkSize, 800.0, 100.0, 100.0, 150.0 });

            var value = 0.0;
            // Each stored value replaces its default only when its key exists, and value is reset
            // to 0 before each read.
            if (reader.ReadDouble("Length", ref value))
            {
                data[0] = value;
            }
            value = 0.0;
            if (reader.ReadDouble("Width", ref value))
            {
                data[1] = value;
            }
            value = 0.0;
            if (reader.ReadDouble("Thickness", ref value))
            {
                data[2] = value;
            }
            value = 0.0;
            if (reader.ReadDouble("ControlDevice_CW", ref value))
            {
                data[3] = value;
            }
            value = 0.0;
            if (reader.ReadDouble("ControlDevice_CH", ref value))
            {
                data[4] = value;
            }
            value = 0.0;
            if (reader.ReadDouble("ControlDevice_CL", ref value))
            {
                data[5] = value;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 書き込み
        /// </summary>
        public override void Write(DictionaryWriter writer)
        {
            // Writes the same keys that Read expects. Each data slot is written only when the list
            // reaches it and the slot is not null.
            base.Write(writer);
            writer.WriteBoolean("AirVolumeType", isSpiralDuctCircleType);
            writer.WriteBoolean("AdjustAirVolumeSize", isAdjustAirVolumeSize);
            writer.WriteBoolean("IsControlDeviceSize", isControlDeviceSize);

            if (data.Count > 0 && data[0] != null)
                writer.WriteDouble("Length", (double)data[0]);
            if (data.Count > 1 && data[1] != null)
                writer.WriteDouble("Width", (double)data[1]);
            if (data.Count > 2 && data[2] != null)
                writer.WriteDouble("Thickness", (double)data[2]);
            if (data.Count > 3 && data[3] != null)
                writer.WriteDouble("ControlDevice_CW", (double)data[3]);
            if (data.Count > 4 && data[4] != null)
                writer.WriteDouble("ControlDevice_CH", (double)data[4]);
            if (data.Count > 5 && data[5] != null)
                writer.WriteDouble("ControlDevice_CL", (double)data[5]);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// パラメータを取得する
        /// </summary>
        public override bool GetParameter(string name, ref string value)
        {
            // Answers named parameters as text. Most branches set ret and value, a few return at
            // once, and unknown names fall through to the base class.
            var ret = false;
            // parameterName is used for the OnLine branches, whose position is read from the full
            // name by GetParameterBracketToDouble.
            var parameterName = StringConvert.GetParameterName(name);
            var nameWithoutUnit = PartsEntity.GetParameterNameWithoutUnit(name);
            // GetUnfixedSizeText takes name by ref and may change it before the comparisons below;
            // its result is passed to the duct size getters.
            var unfixedSizeText = GetUnfixedSizeText(ref name);

            if (name == "AirVolumeType")
            {
                ret = true;
                value = IsSpiralDuctCircleType.ToString();
            }
            else if (name == "AirVolumeLength")
            {
                ret = true;
                value = ((double)get_Data(0)).ToString();
            }
            else if (name == "AirVolumeWidth")
            {
                // With a size swap, AirVolumeWidth reads slot 1 and AirVolumeThickness slot 2;
                // without one they read slots 2 and 1. SetParameter uses the same mapping, so a
                // value written is read back unchanged.
                ret = true;
                if (IsSizeSwap())
                    value = ((double)get_Data(1)).ToString();
                else
                    value = ((double)get_Data(2)).ToString();
            }
            else if (name == "AirVolumeThickness")
            {
                ret = true;
                if (IsSizeSwap())
                    value = ((double)get_Data(2)).ToString();
                else
                    value = ((double)get_Data(1)).ToString();
            }
            else if (name == "AirVolumeDiameter")
            {
                // AirVolumeDiameter reads slot 1, the same slot as the Diameter property.
                ret = true;
                value = ((double)get_Data(1)).ToString();
            }
            else if (name == "ControlDevice_CW")
            {
                ret = true;
                value = ((double)get_Data(3)).ToString();
            }
            else if (name == "ControlDevice_CH")
            {
                ret = true;
                value = ((double)get_Data(4)).ToString();
            }
            else if (name == "ControlDevice_CL")
            {
                ret = true;
                value = ((double)get_Data(5)).ToString();
            }
            else if (name == "ShowControlDevice")
            {
                ret = true;
                value = IsControlDeviceSize.ToString();
            }
            else if (name == "ControlDeviceAngle")
            {
                ret = true;
                // The angle is rounded to two decimals.
                value = Calc.Round(ControlDeviceAngle, 2).ToString();
            }
            else if (name == "Duct_W")
            {
                // Duct_W is the diameter when end 1 is not rectangular, duct H when sizes are
                // swapped, and duct W otherwise; Duct_H mirrors this. Both look at end 1 only.
                var item = ChainedItems[1];
                if (item != null && !item.Size.IsRectDuctCategory())
                {
                    value = GetDuctPhi(unfixedSizeText, new short[] { 1 });
                }
                else if (IsSizeSwap())
                {
                    value = GetDuctH(unfixedSizeText, new short[] { 1 });
                }
                else
                {
                    value = GetDuctW(unfixedSizeText, new short[] { 1 });
                }
                ret = true;
            }
            else if (name == "Duct_H")
            {
                var item = ChainedItems[1];
                if (item != null && !item.Size.IsRectDuctCategory())
                {
                    value = GetDuctPhi(unfixedSizeText, new short[] { 1 });
                }
                else if (IsSizeSwap())
                {
                    value = GetDuctW(unfixedSizeText, new short[] { 1 });
                }
                else
                {
                    value = GetDuctH(unfixedSizeText, new short[] { 1 });
                }
                ret = true;
            }
            else if (name == "Duct_Phi")
            {
                ret = true;
                value = GetDuctPhi(unfixedSizeText, new short[] { 1 });
            }
            else if (name == "AdjustAirVolumeSize")
            {
                ret = true;
                value = IsAdjustAirVolumeSize.ToString();
            }
            else if (name == "PartsSubSetCode")
            {
                // These three names return true immediately.
                value = PartsSubSetCode;
                return true;
            }
            else if (name == "OldFormatedSize" || name == "FormatedSize")
            {
                value = FormatedSize;
                return true;
            }
            else if (name == "FormatedSizeValue")
            {
                value = GetAppellation();
                return true;
            }
            else if (parameterName == "OnLineTopCenter")
            {
                // The line position comes from the bracketed number in the full name.
                ret = true;
                value = get_OnLineTopCenter(StringConvert.GetParameterBracketToDouble(name, 0)).ToString();
            }
            else if (parameterName == "OnLineBottomCenter")
            {
                ret = true;
                value = get_OnLineBottomCenter(StringConvert.GetParameterBracketToDouble(name, 0)).ToString();
            }
            else if (parameterName == "OnLineRightCenter")
            {
                ret = true;
                value = get_OnLineRightCenter(StringConvert.GetParameterBracketToDouble(name, 0)).ToString();
            }
            else if (parameterName == "OnLineLeftCenter")
            {
                ret = true;
                value = get_OnLineLeftCenter(StringConvert.GetParameterBracketToDouble(name, 0)).ToString();
            }
            else if (name == "LeftBottomPoint1")
            {
                // Corner parameters exist for ends 1 and 2 only.
                ret = true;
                value = get_LeftBottomPoint(1).ToString();
            }
            else if (name == "LeftTopPoint1")
            {
                ret = true;
                value = get_LeftTopPoint(1).ToString();
            }
            else if (name == "RightBottomPoint1")
            {
                ret = true;
                value = get_RightBottomPoint(1).ToString();
            }
            else if (name == "RightTopPoint1")
            {
                ret = true;
                value = get_RightTopPoint(1).ToString();
            }
            else if (name == "LeftBottomPoint2")
            {
                ret = true;
                value = get_LeftBottomPoint(2).ToString();
            }
            else if (name == "LeftTopPoint2")
            {
                ret = true;
                value = get_LeftTopPoint(2).ToString();
            }
            else if (name == "RightBottomPoint2")
            {
                ret = true;
                value = get_RightBottomPoint(2).ToString();
            }
            else if (name == "RightTopPoint2")
            {
                ret = true;
                value = get_RightTopPoint(2).ToString();
            }
            else if (name.StartsWith("TopPointOutSide"))
            {
                // Only the last character is used as the end number, so "TopPointOutSide2" reads
                // end 2; a number with two digits cannot be expressed.
                var noText = name.Substring(name.Length - 1);
                if (!string.IsNullOrEmpty(noText))
                {
                    ret = true;
                    value = get_TopPointOutSide((short)StringConvert.ToInt32(noText)).ToString();
                }
            }
            else if (name.StartsWith("BottomPointOutSide"))
            {
                var noText = name.Substring(name.Length - 1);
                if (!string.IsNullOrEmpty(noText))
                {
                    ret = true;
                    value = get_BottomPointOutSide((short)StringConvert.ToInt32(noText)).ToString();
                }
            }
            else if (name.StartsWith("LeftPointOutSide"))
            {
                var noText = name.Substring(name.Length - 1);
                if (!string.IsNullOrEmpty(noText))
                {
                    ret = true;
                    value = get_LeftPointOutSide((short)StringConvert.ToInt32(noText)).ToString();
                }
            }
            else if (name.StartsWith("RightPointOutSide"))
            {
                var noText = name.Substring(name.Length - 1);
                if (!string.IsNullOrEmpty(noText))
                {
                    ret = true;
                    value = get_RightPointOutSide((short)StringConvert.ToInt32(noText)).ToString();
                }
            }
            else if (name.StartsWith("TopPointInSide"))
            {
                var noText = name.Substring(name.Length - 1);
                if (!string.IsNullOrEmpty(noText))
                {
                    ret = true;
                    value = get_TopPointInSide((short)StringConvert.ToInt32(noText)).ToString();
                }
            }
            else if (name.StartsWith("BottomPointInSide"))
            {
                var noText = name.Substring(name.Length - 1);
                if (!string.IsNullOrEmpty(noText))
                {
                    ret = true;
                    value = get_BottomPointInSide((short)StringConvert.ToInt32(noText)).ToString();
                }
            }
            else if (name.StartsWith("LeftPointInSide"))
            {
                var noText = name.Substring(name.Length - 1);
                if (!string.IsNullOrEmpty(noText))
                {
                    ret = true;
                    value = get_LeftPointInSide((short)StringConvert.ToInt32(noText)).ToString();
                }
            }
            else if (name.StartsWith("RightPointInSide"))
            {
                var noText = name.Substring(name.Length - 1);
                if (!string.IsNullOrEmpty(noText))
                {
                    ret = true;
                    value = get_RightPointInSide((short)StringConvert.ToInt32(noText)).ToString();
                }
            }
            else if (parameterName == "OnLineTop1")
            {
                ret = true;
                value = get_OnLineTop(1, StringConvert.GetParameterBracketToDouble(name, 0)).ToString();
            }
            else if (parameterName == "OnLineBottom1")
            {
                ret = true;
                value = get_OnLineBottom(1, StringConvert.GetParameterBracketToDouble(name, 0)).ToString();
            }
            else if (parameterName == "OnLineLeft1")
            {
                ret = true;
                // OnLineLeft is reached through the indexer.
                value = this[1, StringConvert.GetParameterBracketToDouble(name, 0)].ToString();
            }
            else if (parameterName == "OnLineRight1")
            {
                ret = true;
                value = get_OnLineRight(1, StringConvert.GetParameterBracketToDouble(name, 0)).ToString();
            }
            else if (parameterName == "OnLineTop2")
            {
                ret = true;
                value = get_OnLineTop(2, StringConvert.GetParameterBracketToDouble(name, 0)).ToString();
            }
            else if (parameterName == "OnLineBottom2")
            {
                ret = true;
                value = get_OnLineBottom(2, StringConvert.GetParameterBracketToDouble(name, 0)).ToString();
            }
            else if (parameterName == "OnLineLeft2")
            {
                ret = true;
                value = this[2, StringConvert.GetParameterBracketToDouble(name, 0)].ToString();
            }
            else if (parameterName == "OnLineRight2")
            {
                ret = true;
                value = get_OnLineRight(2, StringConvert.GetParameterBracketToDouble(name, 0)).ToString();
            }
            else if (nameWithoutUnit == "差込み代①")
            {
                // Insert length: a stored property value wins, then the end's InsertLength, and
                // "0" when the end is missing. These branches return true directly.
                string text = null;
                if (TryGetPropertyValue(nameWithoutUnit, ref text))
                    value = text;
                else if (get_ChainedItem(1) != null)
                    value = get_ChainedItem(1).InsertLength.ToString();
                else
                    value = "0";
                GC.KeepAlive(this);
                return true;
            }
            else if (nameWithoutUnit == "差込み代②")
            {
                string text = null;
                if (TryGetPropertyValue(nameWithoutUnit, ref text))
                    value = text;
                else if (get_ChainedItem(2) != null)
                    value = get_ChainedItem(2).InsertLength.ToString();
                else
                    value = "0";
                GC.KeepAlive(this);
                return true;
            }
            else if (name == "Height")
            {
                // A vertical part reports its lower end; for example, heights 3000 at end 1 and
                // 2500 at end 2 give end 2. Other parts report end 1. All heights are rounded by
                // RoundEntity.
                ret = true;
                var no = 1;
                if (IsVerticalParts() && get_Height(1) > get_Height(2))
                    no = 2;
                value = Calc.RoundEntity(get_Height((short)no)).ToString();
            }
            else if (name == "PartsReverse")
            {
                ret = true;
                value = PartsAlignmentInfo.ReverseX.ToString();
            }
            else if (name == "TopHeight" || name == "TopHeight1")
            {
                ret = true;
                value = Calc.RoundEntity(get_TopHeight(1)).ToString();
            }
            else if (name == "BottomHeight" || name == "BottomHeight1")
            {
                ret = true;
                value = Calc.RoundEntity(get_BottomHeight(1)).ToString();
            }
            else if (name == "Height1" || name == "VerticalHeight1")
            {
                ret = true;
                value = Calc.RoundEntity(get_Height(1)).ToString();
            }
            else if (name == "Height2" || name == "VerticalHeight2")
            {
                ret = true;
                value = Calc.RoundEntity(get_Height(2)).ToString();
            }
            else if (name == "TopHeight2")
            {
                ret = true;
                value = Calc.RoundEntity(get_TopHeight(2)).ToString();
            }
            else if (name == "BottomHeight2")
            {
                ret = true;
                value = Calc.RoundEntity(get_BottomHeight(2)).ToString();
            }
            else if (name == "TopHeightWithInsulation" || name == "TopHeight1WithInsulation")
            {
                ret = true;
                value = Calc.RoundEntity(get_TopHeightWithInsulation(1)).ToString();
            }
            else if (name == "BottomHeightWithInsulation" || name == "BottomHeight1WithInsulation")
            {
                ret = true;
                value = Calc.RoundEntity(get_BottomHeightWithInsulation(1)).ToString();
            }
            else if (name == "TopHeight2WithInsulation")
            {
                ret = true;
                value = Calc.RoundEntity(get_TopHeightWithInsulation(2)).ToString();
            }
            else if (name == "BottomHeight2WithInsulation")
            {
                ret = true;
                value = Calc.RoundEntity(get_BottomHeightWithInsulation(2)).ToString();
            }
            else if (name == "BaseFloorName1")
            {
                ret = true;
                value = get_BaseFloorName(1);
            }
            else if (name == "BaseFloorName2")
            {
                ret = true;
                value = get_BaseFloorName(2);
            }
            else if (name == "Height1_Flow")
            {
                ret = true;
                // The _Flow names map to end numbers by flow: with reversed flow Height1_Flow
                // reads Height1, otherwise Height2, and the same swap applies to every _Flow name
                // below.
                GetParameter(IsReverseFlowDirection() ? "Height1" : "Height2", ref value);
            }
            else if (name == "Height2_Flow")
            {
                ret = true;
                GetParameter(IsReverseFlowDirection() ? "Height2" : "Height1", ref value);
            }
            else if (name == "VerticalHeight1_Flow")
            {
                ret = true;
                GetParameter(IsReverseFlowDirection() ? "VerticalHeight1" : "VerticalHeight2", ref value);
            }
            else if (name == "VerticalHeight2_Flow")
            {
                ret = true;
                GetParameter(IsReverseFlowDirection() ? "VerticalHeight2" : "VerticalHeight1", ref value);
            }
            else if (name == "TopHeight1_Flow")
            {
                ret = true;
                GetParameter(IsReverseFlowDirection() ? "TopHeight1" : "TopHeight2", ref value);
            }
            else if (name == "TopHeight2_Flow")
            {
                ret = true;
                GetParameter(IsReverseFlowDirection() ? "TopHeight2" : "TopHeight1", ref value);
            }
            else if (name == "BottomHeight1_Flow")
            {
                ret = true;
                GetParameter(IsReverseFlowDirection() ? "BottomHeight1" : "BottomHeight2", ref value);
            }
            else if (name == "BottomHeight2_Flow")
            {
                ret = true;
                GetParameter(IsReverseFlowDirection() ? "BottomHeight2" : "BottomHeight1", ref value);
            }
            else if (name == "TopHeight1WithInsulation_Flow")
            {
                ret = true;
                GetParameter(IsReverseFlowDirection() ? "TopHeight1WithInsulation" : "TopHeight2WithInsulation", ref value);
            }
            else if (name == "TopHeight2WithInsulation_Flow")
            {
                ret = true;
                GetParameter(IsReverseFlowDirection() ? "TopHeight2WithInsulation" : "TopHeight1WithInsulation", ref value);
            }
            else if (name == "BottomHeight1WithInsulation_Flow")
            {
                ret = true;
                GetParameter(IsReverseFlowDirection() ? "BottomHeight1WithInsulation" : "BottomHeight2WithInsulation", ref value);
            }
            else if (name == "BottomHeight2WithInsulation_Flow")
            {
                ret = true;
                GetParameter(IsReverseFlowDirection() ? "BottomHeight2WithInsulation" : "BottomHeight1WithInsulation", ref value);
            }
            else if (name == "BaseFloorName1_Flow")
            {
                ret = true;
                GetParameter(IsReverseFlowDirection() ? "BaseFloorName1" : "BaseFloorName2", ref value);
            }
            else if (name == "BaseFloorName2_Flow")
            {
                ret = true;
                GetParameter(IsReverseFlowDirection() ? "BaseFloorName2" : "BaseFloorName1", ref value);
            }
            else if (base.GetParameter(name, ref value))
            {
                // Unmatched names are passed on to the base class.
                return true;
            }

            return ret;
        }

        /// <summary>
        /// パラメータを設定する
        /// </summary>
        public override bool SetParameter(string name, string value)
        {
            // Applies named parameters from text. Size values that do not parse to more than 0 are
            // ignored, and false is returned for them.
            var ret = false;
            var nameWithoutUnit = PartsEntity.GetParameterNameWithoutUnit(name);

            if (name == "AirVolumeType")
            {
                ret = true;
                // AirVolumeType writes the field directly, so no Backup runs; ShowControlDevice
                // and AdjustAirVolumeSize go through their properties, which back up on change.
                isSpiralDuctCircleType = StringConvert.ToBoolean(value);
            }
            else if (name == "AirVolumeLength")
            {
                var length = StringConvert.ToDouble(value);
                if (length > 0)
                {
                    ret = true;
                    set_Data(0, length);
                }
            }
            else if (name == "AirVolumeWidth")
            {
                var width = StringConvert.ToDouble(value);
                if (width > 0)
                {
                    ret = true;
                    // Uses the same swap mapping as GetParameter: with a swap AirVolumeWidth is
                    // slot 1, otherwise slot 2.
                    if (IsSizeSwap())
                        set_Data(1, width);
                    else
                        set_Data(2, width);
                }
            }
            else if (name == "AirVolumeThickness")
            {
                var thickness = StringConvert.ToDouble(value);
                if (thickness > 0)
                {
                    ret = true;
                    if (IsSizeSwap())
                        set_Data(2, thickness);
                    else
                        set_Data(1, thickness);
                }
            }
            else if (name == "AirVolumeDiameter")
            {
                // A diameter is accepted only for a spiral-circle body, and it fills both slots 1
                // and 2.
                if (IsSpiralDuctCircleType)
                {
                    var diameter = StringConvert.ToDouble(value);
                    if (diameter > 0)
                    {
                        ret = true;
                        set_Data(1, diameter);
                        set_Data(2, diameter);
                    }
                }
            }
            else if (name == "ControlDevice_CW")
            {
                // Control device sizes are accepted only when greater than 0.
                var size = StringConvert.ToDouble(value);
                if (size > 0)
                {
                    ret = true;
                    set_Data(3, size);
                }
            }
            else if (name == "ControlDevice_CH")
            {
                var size = StringConvert.ToDouble(value);
                if (size > 0)
                {
                    ret = true;
                    set_Data(4, size);
                }
            }
            else if (name == "ControlDevice_CL")
            {
                var size = StringConvert.ToDouble(value);
                if (size > 0)
                {
                    ret = true;
                    set_Data(5, size);
                }
            }
            else if (name == "ShowControlDevice")
            {
                ret = true;
                IsControlDeviceSize = StringConvert.ToBoolean(value);
            }
            else if (name == "ControlDeviceAngle")
            {
                ret = true;
                // ControlDeviceAngle goes through the property setter, which rotates the alignment
                // or the container.
                ControlDeviceAngle = StringConvert.ToDouble(value);
            }
            else if (name == "Duct_W")
            {
                var item1 = GetChainedItem((short)1);
                var item2 = GetChainedItem((short)2);
                var size = StringConvert.ToDouble(value);
                // Both ends must exist and the size must be positive.
                if (size > 0 && item1 != null && item2 != null)
                {
                    ret = true;
                    // connected is a bit set: 1 for end 1 connected, 2 for end 2, 3 for both.
                    // Connected ends get the value on their size directly and are updated, and the
                    // rest go through SetDuctW or SetDuctH; with both connected nothing more runs.
                    // For example, in the unswapped case only end 2 connected gives 2, so end 1 is
                    // set by SetDuctW.
                    var connected = 0;
                    // With swapped sizes, Duct_W is stored in Value2 and set through SetDuctH.
                    if (IsSizeSwap())
                    {
                        if (item1.ConnectEnd)
                        {
                            item1.Size.Value2 = size;
                            UpdateChainedItem(item1);
                            connected = 1;
                        }
                        if (item2.ConnectEnd)
                        {
                            item2.Size.Value2 = size;
                            UpdateChainedItem(item2);
                            connected += 2;
                        }
                        if (connected == 0)
                            SetDuctH(value, new short[] { 1, 2 });
                        else if (connected == 1)
                            SetDuctH(value, new short[] { 2 });
                        else if (connected == 2)
                            SetDuctH(value, new short[] { 1 });
                    }
                    else
                    {
                        if (item1.ConnectEnd)
                        {
                            item1.Size.Value1 = size;
                            UpdateChainedItem(item1);
                            connected = 1;
                        }
                        if (item2.ConnectEnd)
                        {
                            item2.Size.Value1 = size;
                            UpdateChainedItem(item2);
                            connected += 2;
                        }
                        if (connected == 0)
                            SetDuctW(value, new short[] { 1, 2 });
                        else if (connected == 1)
                            SetDuctW(value, new short[] { 2 });
                        else if (connected == 2)
                            SetDuctW(value, new short[] { 1 });
                    }
                }
            }
            else if (name == "Duct_H")
            {
                var item1 = GetChainedItem((short)1);
                var item2 = GetChainedItem((short)2);
                var size = StringConvert.ToDouble(value);
                if (size > 0 && item1 != null && item2 != null)
                {
                    ret = true;
                    var connected = 0;
                    // Duct_H mirrors Duct_W: swapped sizes write Value1 and use SetDuctW, and
                    // otherwise Value2 and SetDuctH.
                    if (IsSizeSwap())
                    {
                        if (item1.ConnectEnd)
                        {
                            item1.Size.Value1 = size;
                            UpdateChainedItem(item1);
                            connected = 1;
                        }
                        if (item2.ConnectEnd)
                        {
                            item2.Size.Value1 = size;
                            UpdateChainedItem(item2);
                            connected += 2;
                        }
                        if (connected == 0)
                            SetDuctW(value, new short[] { 1, 2 });
                        else if (connected == 1)
                            SetDuctW(value, new short[] { 2 });
                        else if (connected == 2)
                            SetDuctW(value, new short[] { 1 });
                    }
                    else
                    {
                        if (item1.ConnectEnd)
                        {
                            item1.Size.Value2 = size;
                            UpdateChainedItem(item1);
                            connected = 1;
                        }
                        if (item2.ConnectEnd)
                        {
                            item2.Size.Value2 = size;
                            UpdateChainedItem(item2);
                            connected += 2;
                        }
                        if (connected == 0)
                            SetDuctH(value, new short[] { 1, 2 });
                        else if (connected == 1)
                            SetDuctH(value, new short[] { 2 });
                        else if (connected == 2)
                            SetDuctH(value, new short[] { 1 });
                    }
                }
            }
            else if (name == "Duct_Phi")
            {
                if (StringConvert.ToDouble(value) > 0)
                {
                    ret = true;
                    // Duct_Phi is applied to both ends.
                    SetDuctPhi(value, new short[] { 1, 2 });
                }
            }
            else if (name == "AdjustAirVolumeSize")
            {
                ret = true;
                IsAdjustAirVolumeSize = StringConvert.ToBoolean(value);
                // Outside a container, the current ends are passed back through SetChainedItem, so
                // the body size and end sizes are recalculated under the new flag.
                if (GetContainer() == null)
                {
                    var chains = new ChainedItems();
                    var item1 = GetChainedItem((short)1);
                    var item2 = GetChainedItem((short)2);
                    chains.Add(item1);
                    chains.Add(item2);
                    SetChainedItem(chains);
                }
            }
            else if (name == "TopHeight" || name == "TopHeight1")
            {
                ret = true;
                // Height names shift BasePoint along world Z by the difference from the current
                // value; for example, a current top height 2800 and a value of 3000 raise it by
                // 200.
                BasePoint = BasePoint + new Point(0.0, 0.0, StringConvert.ToDouble(value) - get_TopHeight(1));
            }
            else if (name == "BottomHeight" || name == "BottomHeight1")
            {
                ret = true;
                BasePoint = BasePoint + new Point(0.0, 0.0, StringConvert.ToDouble(value) - get_BottomHeight(1));
            }
            else if (name == "Height1")
            {
                ret = true;
                BasePoint = BasePoint + new Point(0.0, 0.0, StringConvert.ToDouble(value) - get_Height(1));
            }
            else if (name == "Height2")
            {
                ret = true;
                BasePoint = BasePoint + new Point(0.0, 0.0, StringConvert.ToDouble(value) - get_Height(2));
            }
            else if (name == "VerticalHeight1")
            {
                ret = true;
                // Vertical heights move through NodeMoveOnlyContainer instead of changing
                // BasePoint.
                NodeMoveOnlyContainer(new Point(0.0, 0.0, StringConvert.ToDouble(value) - get_Height(1)));
            }
            else if (name == "VerticalHeight2")
            {
                ret = true;
                NodeMoveOnlyContainer(new Point(0.0, 0.0, StringConvert.ToDouble(value) - get_Height(2)));
            }
            else if (name == "TopHeight2")
            {
                ret = true;
                BasePoint = BasePoint + new Point(0.0, 0.0, StringConvert.ToDouble(value) - get_TopHeight(2));
            }
            else if (name == "BottomHeight2")
            {
                ret = true;
                BasePoint = BasePoint + new Point(0.0, 0.0, StringConvert.ToDouble(value) - get_BottomHeight(2));
            }
            else if (name == "TopHeightWithInsulation" || name == "TopHeight1WithInsulation")
            {
                ret = true;
                BasePoint = BasePoint + new Point(0.0, 0.0, StringConvert.ToDouble(value) - get_TopHeightWithInsulation(1));
            }
            else if (name == "BottomHeightWithInsulation" || name == "BottomHeight1WithInsulation")
            {
                ret = true;
                BasePoint = BasePoint + new Point(0.0, 0.0, StringConvert.ToDouble(value) - get_BottomHeightWithInsulation(1));
            }
            else if (name == "TopHeight2WithInsulation")
            {
                ret = true;
                BasePoint = BasePoint + new Point(0.0, 0.0, StringConvert.ToDouble(value) - get_TopHeightWithInsulation(2));
            }
            else if (name == "BottomHeight2WithInsulation")
            {
                ret = true;
                BasePoint = BasePoint + new Point(0.0, 0.0, StringConvert.ToDouble(value) - get_BottomHeightWithInsulation(2));
            }
            else if (name == "Height1_Flow")
            {
                ret = true;
                // The _Flow names recurse with the end chosen by flow direction, using the same
                // mapping as GetParameter.
                SetParameter(IsReverseFlowDirection() ? "Height1" : "Height2", value);
            }
            else if (name == "Height2_Flow")
            {
                ret = true;
                SetParameter(IsReverseFlowDirection() ? "Height2" : "Height1", value);
            }
            else if (name == "VerticalHeight1_Flow")
            {
                ret = true;
                SetParameter(IsReverseFlowDirection() ? "VerticalHeight1" : "VerticalHeight2", value);
            }
            else if (name == "VerticalHeight2_Flow")
            {
                ret = true;
                SetParameter(IsReverseFlowDirection() ? "VerticalHeight2" : "VerticalHeight1", value);
            }
            else if (name == "TopHeight1_Flow")
            {
                ret = true;
                SetParameter(IsReverseFlowDirection() ? "TopHeight1" : "TopHeight2", value);
            }
            else if (name == "TopHeight2_Flow")
            {
                ret = true;
                SetParameter(IsReverseFlowDirection() ? "TopHeight2" : "TopHeight1", value);
            }
            else if (name == "BottomHeight1_Flow")
            {
                ret = true;
                SetParameter(IsReverseFlowDirection() ? "BottomHeight1" : "BottomHeight2", value);
            }
            else if (name == "BottomHeight2_Flow")
            {
                ret = true;
                SetParameter(IsReverseFlowDirection() ? "BottomHeight2" : "BottomHeight1", value);
            }
            else if (name == "TopHeight1WithInsulation_Flow")
            {
                ret = true;
                SetParameter(IsReverseFlowDirection() ? "TopHeight1WithInsulation" : "TopHeight2WithInsulation", value);
            }
            else if (name == "TopHeight2WithInsulation_Flow")
            {
                ret = true;
                SetParameter(IsReverseFlowDirection() ? "TopHeight2WithInsulation" : "TopHeight1WithInsulation", value);
            }
            else if (name == "BottomHeight1WithInsulation_Flow")
            {
                ret = true;
                SetParameter(IsReverseFlowDirection() ? "BottomHeight1WithInsulation" : "BottomHeight2WithInsulation", value);
            }
            else if (name == "BottomHeight2WithInsulation_Flow")
            {
                ret = true;
                SetParameter(IsReverseFlowDirection() ? "BottomHeight2WithInsulation" : "BottomHeight1WithInsulation", value);
            }
            else if (name == "Height")
            {
                ret = true;
                // Height on a vertical part moves the lower end through NodeMoveOnlyContainer;
                // other parts shift BasePoint so that end 1 reaches the value.
                if (IsVerticalParts())
                {
                    var no = 1;
                    if (get_Height(1) > get_Height(2))
                        no = 2;
                    NodeMoveOnlyContainer(new Point(0.0, 0.0, StringConvert.ToDouble(value) - get_Height((short)no)));
                }
                else
                {
                    var height = get_Height(1);
                    BasePoint = BasePoint + new Point(0.0, 0.0, StringConvert.ToDouble(value) - height);
                }
            }
            else if (name == "PartsReverse")
            {
                ret = true;
                // ReverseX is changed on the alignment and written back through
                // PartsAlignmentInfo.
                var align = PartsAlignmentInfo;
                align.ReverseX = StringConvert.ToBoolean(value);
                PartsAlignmentInfo = align;
            }
            else if (nameWithoutUnit == "差込み代①")
            {
                // The insert length is stored as a property and, when the end exists, also on the
                // chained end.
                SetPropertyValue(nameWithoutUnit, value, "mm", PartsDataTypes.ReadWrite);
                var item = GetChainedItem((short)1);
                if (item != null)
                {
                    item.InsertLength = StringConvert.ToDouble(value);
                    UpdateChainedItem(item);
                }
                ret = true;
            }
            else if (nameWithoutUnit == "差込み代②")
            {
                SetPropertyValue(nameWithoutUnit, value, "mm", PartsDataTypes.ReadWrite);
                var item = GetChainedItem((short)2);
                if (item != null)
                {
                    item.InsertLength = StringConvert.ToDouble(value);
                    UpdateChainedItem(item);
                }
                ret = true;
            }
            else if (nameWithoutUnit == "型番")
            {
                SetPropertyValue(nameWithoutUnit, value, true);
            }
            else if (base.SetParameter(name, value))
            {
                // Unmatched names are passed on to the base class.
                return true;
            }

            return ret;
        }

        /// <summary>
        /// プロパティIDの一覧を返す
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            var ids = base.GetPropertyIDs(arg);
            // Duct size ids follow end 1's shape: W and H for the rectangular category, and the
            // diameter otherwise.
            if (get_ChainedItem(1) != null && get_ChainedItem(1).Size.IsRectDuctCategory())
            {
                ids.Add("Route.Duct_W");
                ids.Add("Route.Duct_H");
            }
            else
            {
                ids.Add("Route.Duct_Phi");
            }
            ids.Add("Route.AdjustAirVolumeSize");

            // Body size ids follow the spiral-circle flag.
            if (IsSpiralDuctCircleType)
            {
                ids.Add("Duct.AirVolumeDiameter");
            }
            else
            {
                ids.Add("Duct.AirVolumeWidth");
                ids.Add("Duct.AirVolumeThickness");
            }

            // Ends at the same Z with equal sizes show a single top and bottom height; otherwise
            // per-end ids keyed by flow direction are shown. End 2 must exist here.
            var secondZ = get_ChainedItem(2).Point.Z;
            var isSameShape = Calc.IsNearValue(get_ChainedItem(1).Point.Z, secondZ)
                && get_ChainedItem(1).Size.IsEquals(get_ChainedItem(2).Size, FacilityItems.Size.GetSizeTable(DocumentSettings));

            if (isSameShape)
            {
                ids.Add("Route.TopHeight");
                ids.Add("Route.BottomHeight");
                // Insulated height ids appear only when InsulationThickness is not near zero.
                if (!Calc.IsNearZero(InsulationThickness))
                {
                    ids.Add("Route.TopHeightWithInsulation");
                    ids.Add("Route.BottomHeightWithInsulation");
                }
            }
            else
            {
                ids.Add("Route.BaseFloorName1_Flow");
                ids.Add("Route.BaseFloorName2_Flow");
                // Vertical parts show only the per-end vertical heights.
                if (IsVerticalParts())
                {
                    ids.Add("Route.VerticalHeight1_Flow");
                    ids.Add("Route.VerticalHeight2_Flow");
                }
                else
                {
                    ids.Add("Route.Height1_Flow");
                    ids.Add("Route.Height2_Flow");
                    ids.Add("Route.TopHeight1_Flow");
                    ids.Add("Route.TopHeight2_Flow");
                    ids.Add("Route.BottomHeight1_Flow");
                    ids.Add("Route.BottomHeight2_Flow");
                    if (!Calc.IsNearZero(InsulationThickness))
                    {
                        ids.Add("Route.TopHeight1WithInsulation_Flow");
                        ids.Add("Route.TopHeight2WithInsulation_Flow");
                        ids.Add("Route.BottomHeight1WithInsulation_Flow");
                        ids.Add("Route.BottomHeight2WithInsulation_Flow");
                    }
                }
            }

            ids.Add("Duct.AirVolumeLength");
            ids.Add("Duct.ControlDevice_CW");
            ids.Add("Duct.ControlDevice_CH");
            ids.Add("Duct.ControlDevice_CL");
            ids.Add("Duct.ShowControlDevice");
            ids.Add("Duct.ControlDeviceAngle");

            // For a male end 1, the insert length ids are removed and added again, which moves
            // them to the end of the list.
            if (get_ChainedItem(1) != null && get_ChainedItem(1).InsertTypeName == "オス")
            {
                ids.Remove("Parts.ParameterWithUnit_差込み代①[mm]");
                ids.Remove("Parts.ParameterWithUnit_差込み代②[mm]");
                ids.Add("Parts.ParameterWithUnit_差込み代①[mm]");
                ids.Add("Parts.ParameterWithUnit_差込み代②[mm]");
            }

            GC.KeepAlive(this);
            // External parts property ids are merged in last.
            return UnionExternalPartsPropertyIDs(ids);
        }

        /// <summary>
        /// プロパティの状態を返す
        /// </summary>
        public override DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            // Only ids that the base leaves at None are decided here.
            var state = base.GetPropertyState(propertyID);
            if (state == PropertyState.None)
            {
                switch (propertyID)
                {
                    case "Duct.AirVolumeDiameter":
                    case "Duct.AirVolumeWidth":
                    case "Duct.AirVolumeThickness":
                        // The body size is read-only while size adjustment is on.
                        state = IsAdjustAirVolumeSize ? PropertyState.ReadOnly : PropertyState.Normal;
                        break;

                    case "Duct.ControlDevice_CW":
                    case "Duct.ControlDevice_CH":
                    case "Duct.ControlDevice_CL":
                    case "Duct.ControlDeviceAngle":
                        // Control device ids are hidden unless IsControlDeviceSize is set.
                        state = IsControlDeviceSize ? PropertyState.Normal : PropertyState.None;
                        break;

                    case "Duct.AirVolumeLength":
                    case "Duct.ShowControlDevice":
                    case "Route.Duct_W":
                    case "Route.Duct_H":
                    case "Route.Duct_Phi":
                    case "Route.AdjustAirVolumeSize":
                    case "Route.TopHeight":
                    case "Route.BottomHeight":
                    case "Route.TopHeightWithInsulation":
                    case "Route.BottomHeightWithInsulation":
                    case "Route.Height1_Flow":
                    case "Route.Height2_Flow":
                    case "Route.VerticalHeight1_Flow":
                    case "Route.VerticalHeight2_Flow":
                    case "Route.TopHeight1_Flow":
                    case "Route.TopHeight2_Flow":
                    case "Route.BottomHeight1_Flow":
                    case "Route.BottomHeight2_Flow":
                    case "Route.TopHeight1WithInsulation_Flow":
                    case "Route.TopHeight2WithInsulation_Flow":
                    case "Route.BottomHeight1WithInsulation_Flow":
                    case "Route.BottomHeight2WithInsulation_Flow":
                        state = PropertyState.Normal;
                        break;

                    case "Parts.ParameterWithUnit_差込み代①[mm]":
                    case "Parts.ParameterWithUnit_差込み代②[mm]":
                        // Insert lengths are editable only when end 1 is male.
                        if (get_ChainedItem(1) != null && get_ChainedItem(1).InsertTypeName == "オス")
                            state = PropertyState.Normal;
                        else
                            state = PropertyState.None;
                        break;

                    case "Fabricate.NumberingIndividualName":
                    case "Fabricate.NumberingIndividualNumber":
                    case "Fabricate.NumberingFabricateName":
                    case "Fabricate.NumberingFabricateNumber":
                    case "Fabricate.NumberingPrefabName":
                    case "Fabricate.NumberingPrefabNumber":
                    case "Route.BaseFloorName1_Flow":
                    case "Route.BaseFloorName2_Flow":
                        // The numbering ids and the per-end base floors are read-only.
                        state = PropertyState.ReadOnly;
                        break;
                }
            }

            // Any Parts. id that ends up Normal is finally checked against the external parts
            // state.
            if (state == PropertyState.Normal && propertyID.StartsWith("Parts."))
            {
                state = GetExternalPartsPropertyState(propertyID, PropertyState.Normal);
            }
            return state;
        }

        public override string GetExpSelGroup()
        {
            return EntityType;
        }

        public override string GetExpSelItem()
        {
            // Produces a key such as "Facility.AirVolume.VAV\1200\450\800": the type name, Length,
            // Width and Thickness separated by backslashes.
            var ret = EntityType + "\\" + Length + "\\" + Width + "\\" + Thickness;
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 検索点を作成する
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // Search points are produced only for viewport surfaces.
            if (drawingSurface.Type != DrawingSurfaceType.Viewport)
            {
                GC.KeepAlive(this);
                return null;
            }

            var points = base.CreateSearchPoints(drawingSurface);
            var item1 = items[1];
            var item2 = items[2];
            // Both ends must exist; otherwise null is returned.
            if (item1 != null && item2 != null)
            {
                var vector = get_ChainedItem(1).Vector;
                if (drawingSurface != null)
                {
                    // End 1's vector is transformed into the surface's frame before the IsNearXY
                    // test.
                    vector *= drawingSurface.TransformMatrix;
                }

                // When the transformed vector is not near the XY plane, the four centre-offset
                // lines along the body are added; otherwise a rectangular body gets the four edge
                // lines of each end face.
                if (!vector.IsNearXY())
                {
                    points.AddOnLine("OnLineTopCenter", get_OnLineTopCenter(0.0), get_OnLineTopCenter(1.0), drawingSurface);
                    points.AddOnLine("OnLineBottomCenter", get_OnLineBottomCenter(0.0), get_OnLineBottomCenter(1.0), drawingSurface);
                    points.AddOnLine("OnLineRightCenter", get_OnLineRightCenter(0.0), get_OnLineRightCenter(1.0), drawingSurface);
                    points.AddOnLine("OnLineLeftCenter", get_OnLineLeftCenter(0.0), get_OnLineLeftCenter(1.0), drawingSurface);
                }
                else if (!IsSpiralDuctCircleType)
                {
                    for (short no = 1; no < 3; no++)
                    {
                        points.AddOnLine("OnLineTop" + no, get_OnLineTop(no, 0.0), get_OnLineTop(no, 1.0), drawingSurface);
                        points.AddOnLine("OnLineBottom" + no, get_OnLineBottom(no, 0.0), get_OnLineBottom(no, 1.0), drawingSurface);
                        points.AddOnLine("OnLineRight" + no, get_OnLineRight(no, 0.0), get_OnLineRight(no, 1.0), drawingSurface);
                        points.AddOnLine("OnLineLeft" + no, this[no, 0.0], this[no, 1.0], drawingSurface);
                    }
                }

                // Circular bodies get outside and inside points for both ends; rectangular bodies
                // get the four corners of both ends.
                if (IsSpiralDuctCircleType)
                {
                    for (short no = 1; no < 3; no++)
                    {
                        points.AddPoint("TopPointOutSide" + no, get_TopPointOutSide(no), drawingSurface);
                        points.AddPoint("BottomPointOutSide" + no, get_BottomPointOutSide(no), drawingSurface);
                        points.AddPoint("LeftPointOutSide" + no, get_LeftPointOutSide(no), drawingSurface);
                        points.AddPoint("RightPointOutSide" + no, get_RightPointOutSide(no), drawingSurface);
                    }
                    for (short no = 1; no < 3; no++)
                    {
                        points.AddPoint("TopPointInSide" + no, get_TopPointInSide(no), drawingSurface);
                        points.AddPoint("BottomPointInSide" + no, get_BottomPointInSide(no), drawingSurface);
                        points.AddPoint("LeftPointInSide" + no, get_LeftPointInSide(no), drawingSurface);
                        points.AddPoint("RightPointInSide" + no, get_RightPointInSide(no), drawingSurface);
                    }
                }
                else
                {
                    for (short no = 1; no < 3; no++)
                    {
                        points.AddPoint("LeftBottomPoint" + no, get_LeftBottomPoint(no), drawingSurface);
                        points.AddPoint("LeftTopPoint" + no, get_LeftTopPoint(no), drawingSurface);
                        points.AddPoint("RightBottomPoint" + no, get_RightBottomPoint(no), drawingSurface);
                        points.AddPoint("RightTopPoint" + no, get_RightTopPoint(no), drawingSurface);
                    }
                }

                GC.KeepAlive(this);
                return points;
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 整列用の点を返す
        /// </summary>
        public override SpotCreateAlignmentItem[] GetAlignmentItems(Viewport viewport, string alignmentKey, SpotCreateAlignmentHeights alignmentHeight)
        {
            // Design symbols use the base alignment points.
            if (IsDesignSymbol())
            {
                return base.GetAlignmentItems(viewport, alignmentKey, alignmentHeight);
            }

            if (get_ChainedItem(1) == null || get_ChainedItem(2) == null)
            {
                return null;
            }

            var alignItems = new SpotCreateAlignmentItems();
            // In single-line depiction only BasePoint is offered.
            if (canSingleDepiction(viewport))
            {
                alignItems.AddItem(0, BasePoint);
                var singleItems = alignItems.ToArray();
                GC.KeepAlive(this);
                return singleItems;
            }

            // Start and end are the points of ends 1 and 2, and the frame vectors come from end 2.
            var start = get_ChainedItem(1).Point;
            var end = get_ChainedItem(2).Point;
            var yVector = get_ChainedItem(2).YVector;
            var vector = get_ChainedItem(2).Vector;
            var normal = get_ChainedItem(2).Normal;

            var vectorZ = System.Math.Abs(vector.Z);
            // The body counts as vertical when its vector is parallel to world Z, or when its Z
            // component outweighs both YVector's and Normal's.
            var isVertical = Point.ZVector.IsParallel(vector)
                || (vectorZ > System.Math.Abs(yVector.Z) && vectorZ > System.Math.Abs(normal.Z));

            if (!isVertical)
            {
                if (IsSpiralDuctCircleType)
                {
                    var center = (start + end) * 0.5;
                    var viewNormal = viewport.Normal;
                    // For a round body, when the axis is not perpendicular to the view normal, the
                    // centre and four radial offsets are offered. Otherwise start, middle and end
                    // are offered with offsets along YVector if the entity Normal is not
                    // perpendicular to the view, or along Normal if YVector is not.
                    if (!viewNormal.IsVertical(vector))
                    {
                        alignItems.AddItem(0, center);
                        alignItems.AddItem(0, center - yVector * Width * 0.5);
                        alignItems.AddItem(0, center + yVector * Width * 0.5);
                        alignItems.AddItem(0, center + normal * Thickness * 0.5);
                        alignItems.AddItem(0, center - normal * Thickness * 0.5);
                    }
                    else if (!Normal.IsVertical(viewNormal))
                    {
                        // The first argument tags each point: 1 for the start end, 2 for the
                        // finishing end, and 0 for every other point.
                        alignItems.AddItem(1, start);
                        alignItems.AddItem(0, start + yVector * Width * 0.5);
                        alignItems.AddItem(0, start - yVector * Width * 0.5);
                        alignItems.AddItem(0, (start + end) * 0.5);
                        alignItems.AddItem(2, end);
                        alignItems.AddItem(0, end + yVector * Width * 0.5);
                        alignItems.AddItem(0, end - yVector * Width * 0.5);
                    }
                    else if (!YVector.IsVertical(viewNormal))
                    {
                        alignItems.AddItem(1, start);
                        alignItems.AddItem(0, start + normal * Thickness * 0.5);
                        alignItems.AddItem(0, start - normal * Thickness * 0.5);
                        alignItems.AddItem(0, (start + end) * 0.5);
                        alignItems.AddItem(2, end);
                        alignItems.AddItem(0, end + normal * Thickness * 0.5);
                        alignItems.AddItem(0, end - normal * Thickness * 0.5);
                    }
                }
                else
                {
                    // A rectangular body takes the top or bottom centre line as start and end when
                    // that alignment height is requested.
                    if (alignmentHeight == SpotCreateAlignmentHeights.Top)
                    {
                        start = get_OnLineTopCenter(0.0);
                        end = get_OnLineTopCenter(1.0);
                    }
                    else if (alignmentHeight == SpotCreateAlignmentHeights.Bottom)
                    {
                        start = get_OnLineBottomCenter(0.0);
                        end = get_OnLineBottomCenter(1.0);
                    }

                    alignItems.AddItem(1, start);
                    alignItems.AddItem(0, start + YVector * Thickness * 0.5);
                    alignItems.AddItem(0, start - YVector * Thickness * 0.5);
                    alignItems.AddItem(0, (start + end) / 2.0);
                    alignItems.AddItem(2, end);
                    // Side points at the far end are added only when end 2 is rectangular.
                    if (get_ChainedItem(2).Size.IsRectDuctType())
                    {
                        alignItems.AddItem(0, end + YVector * Thickness * 0.5);
                        alignItems.AddItem(0, end - YVector * Thickness * 0.5);
                    }
                }
            }
            else
            {
                // For a vertical body, a top request picks the higher end, a bottom request the
                // lower end, and any other request the midpoint.
                if (alignmentHeight == SpotCreateAlignmentHeights.Top)
                {
                    if (start.Z > end.Z)
                        alignItems.AddItem(1, start);
                    else
                        alignItems.AddItem(2, end);
                }
                else if (alignmentHeight == SpotCreateAlignmentHeights.Bottom)
                {
                    if (start.Z < end.Z)
                        alignItems.AddItem(1, start);
                    else
                        alignItems.AddItem(2, end);
                }
                else
                {
                    alignItems.AddItem(0, (start + end) * 0.5);
                }
            }

            var result = alignItems.ToArray();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// トラッカーを作成する
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            // No trackers are created when CheckParameters fails.
            if (!CheckParameters((StringCollection)null))
            {
                return null;
            }
            return base.CreateTrackers(drawingSurface);
        }

        public override string ToString()
        {
            return EntityTypeName;
        }

        /// <summary>
        /// スポット作成用のパラメータを返す
        /// </summary>
        public override SettingsProvider GetSpotPartsParameters()
        {
            // Collects this entity's shape and sizes as settings, under the names that
            // SetSpotPartsParameters reads.
            var settings = new SettingsProvider();
            string text = null;

            if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
            {
                if (get_ChainedItem(1).Size.IsRectDuctType() && get_ChainedItem(2).Size.IsRectDuctType())
                {
                    settings.set_String("形状", "Rect");
                    // Duct sizes are read with FixedSizePropertyKey in front of the parameter
                    // name, and each setting is written only when its lookup succeeds.
                    if (GetParameter(FixedSizePropertyKey + "Duct_W", ref text))
                        settings.set_String("Duct_W", text);
                    if (GetParameter(FixedSizePropertyKey + "Duct_H", ref text))
                        settings.set_String("Duct_H", text);
                }
                else
                {
                    settings.set_String("形状", "Circle");
                    if (GetParameter(FixedSizePropertyKey + "Duct_Phi", ref text))
                        settings.set_String("Duct_Phi", text);
                }
            }

            if (GetParameter("AirVolumeType", ref text))
                settings.set_String("CircleType", text);

            if (IsSpiralDuctCircleType)
            {
                if (GetParameter("AirVolumeDiameter", ref text))
                    settings.set_String("Diameter", text);
            }
            else
            {
                if (GetParameter("AirVolumeWidth", ref text))
                    settings.set_String("Width", text);
                if (GetParameter("AirVolumeThickness", ref text))
                    settings.set_String("Thickness", text);
            }

            if (GetParameter("AirVolumeLength", ref text))
                settings.set_String("Length", text);
            if (GetParameter("AdjustAirVolumeSize", ref text))
                settings.set_String("IsAdjustAirVolumeSize", text);
            if (GetParameter("ControlDevice_CW", ref text))
                settings.set_String("ControlDevice_CW", text);
            if (GetParameter("ControlDevice_CH", ref text))
                settings.set_String("ControlDevice_CH", text);
            if (GetParameter("ControlDevice_CL", ref text))
                settings.set_String("ControlDevice_CL", text);
            if (GetParameter("ShowControlDevice", ref text))
                settings.set_String("IsControlDeviceSize", text);

            GC.KeepAlive(this);
            return settings;
        }

        /// <summary>
        /// スポット作成用のパラメータを設定する
        /// </summary>
        public override void SetSpotPartsParameters(SettingsProvider @params, bool isSetSize)
        {
            // Applies spot creation settings. The two flags go through their properties, and
            // missing duct sizes default to 300 by 300 and a diameter of 400.
            var shape = @params.GetString("形状", "Rect");
            IsSpiralDuctCircleType = @params.GetBoolean("CircleType", false);
            IsAdjustAirVolumeSize = @params.GetBoolean("IsAdjustAirVolumeSize", false);

            var ductH = @params.GetDouble("Duct_H", 300.0);
            var ductW = @params.GetDouble("Duct_W", 300.0);
            var ductPhi = @params.GetDouble("Duct_Phi", 400.0);

            // With no chained ends yet, two ends are built at the alignment point: end 1 faces
            // against the alignment vector, and end 2, copied from it, faces along it. Both are
            // marked connected.
            if (ChainedItems.Count == 0)
            {
                var chains = new ChainedItems();
                var first = new ChainedItem();
                first.Vector = -PartsAlignmentInfo.Vector;
                first.Normal = PartsAlignmentInfo.Normal;
                first.No = 1;
                first.Point = PartsAlignmentInfo.Point;
                first.ConnectEnd = true;
                first.Size = new FacilityItems.Size();
                // The Rect shape uses the rectangular category with W and H; any other shape uses
                // the spiral category with the diameter in both values.
                if (shape == "Rect")
                {
                    first.Size.Category = "矩形ダクト系";
                    first.Size.Value1 = ductW;
                    first.Size.Value2 = ductH;
                }
                else
                {
                    first.Size.Category = "スパイラルダクト系";
                    first.Size.Value1 = ductPhi;
                    first.Size.Value2 = ductPhi;
                }

                // When end 1 reports a size swap, rectangular W and H are exchanged, and unless
                // size adjustment is on, the Width and Thickness entries in @params are exchanged
                // as well.
                if (first.IsSizeSwap(first))
                {
                    if (shape == "Rect")
                    {
                        first.Size.Value1 = ductH;
                        first.Size.Value2 = ductW;
                    }
                    if (!IsAdjustAirVolumeSize)
                    {
                        var width = @params.GetString("Width", "450.0");
                        var thickness = @params.GetString("Thickness", "450.0");
                        @params["Thickness"] = width;
                        @params["Width"] = thickness;
                    }
                }

                var second = new ChainedItem();
                second.Copy(first);
                second.Vector = PartsAlignmentInfo.Vector;
                second.No = 2;
                second.ConnectEnd = true;

                chains.Add(first);
                chains.Add(second);
                // SetChainedItem then moves the ends half Length out from the point and applies
                // its connection rules.
                SetChainedItem(chains);
            }
            else if (isSetSize)
            {
                // Existing ends are resized only when isSetSize is true.
                if (shape == "Rect")
                {
                    SetParameter("Duct_W", ductW.ToString());
                    SetParameter("Duct_H", ductH.ToString());
                }
                else if (shape == "Circle")
                {
                    SetParameter("Duct_Phi", ductPhi.ToString());
                }
            }

            // A Circle shape sets AirVolumeType from CircleType, which defaults to "True" at this
            // point.
            if (shape == "Circle")
            {
                SetParameter("AirVolumeType", @params.GetString("CircleType", "True"));
            }

            // Body sizes are applied only when they are not taken from the duct: the diameter for
            // a spiral-circle body, or width and thickness when size adjustment is off. The
            // defaults are 600 and 450.
            if (IsSpiralDuctCircleType)
            {
                SetParameter("AirVolumeDiameter", @params.GetString("Diameter", "600.0"));
            }
            else if (!IsAdjustAirVolumeSize)
            {
                SetParameter("AirVolumeWidth", @params.GetString("Width", "450.0"));
                SetParameter("AirVolumeThickness", @params.GetString("Thickness", "450.0"));
            }

            // Length and the control device sizes always apply, defaulting to 450, 100, 100 and
            // 150; SetParameter ignores values that are not positive.
            SetParameter("AirVolumeLength", @params.GetString("Length", "450.0"));
            SetParameter("ControlDevice_CW", @params.GetString("ControlDevice_CW", "100.0"));
            SetParameter("ControlDevice_CH", @params.GetString("ControlDevice_CH", "100.0"));
            SetParameter("ControlDevice_CL", @params.GetString("ControlDevice_CL", "150.0"));
            IsControlDeviceSize = @params.GetBoolean("IsControlDeviceSize", false);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 形状が近いかどうか
        /// </summary>
        public override bool IsNearShape(Entity entity)
        {
            // Shapes are near only for another AirVolume that the base also finds near, with equal
            // flags and with data slots 0 to 5 within tolerance.
            var other = entity as AirVolume;
            if (other == null)
            {
                return false;
            }
            if (!base.IsNearShape(entity))
            {
                return false;
            }
            if (IsSpiralDuctCircleType != other.IsSpiralDuctCircleType)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (IsControlDeviceSize != other.IsControlDeviceSize)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (Data.Count >= 5 && other.Data.Count >= 5)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (!Calc.IsNearValue((double)get_Data(i), (double)other.get_Data(i)))
                    {
                        return false;
                    }
                }
                GC.KeepAlive(this);
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// データを初期化する
        /// </summary>
        public override void InitializeData()
        {
            // Uses the same defaults that Read starts from.
            Data = DuctParts.GetDataList(new object[] { 1200.0, MaxPaperMarkSize, 800.0, 100.0, 100.0, 150.0 });
            GC.KeepAlive(this);
        }

        /// <summary>
        /// チェインアイテムを設定する
        /// </summary>
        public override void SetChainedItem(ChainedItems chains)
        {
            // Rebuilds ends 1 and 2 from chains after a Backup. A missing end is made from the
            // other one with its vector reversed, and if both are missing the method returns with
            // no ends.
            string insertLength1 = null;
            string insertLength2 = null;
            Backup();
            // items is replaced before the ends are built, so the old ends are gone even on the
            // early return.
            items = new ChainedItems();

            var first = MakeChainedItem(1, chains[1]);
            var second = MakeChainedItem(2, chains[2]);
            if (first == null)
            {
                Application.Message.Debug("VAV・CAVのチェインアイテム設定がおかしい");
                if (second == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                first = MakeChainedItem(1, chains[2]);
                first.Vector = -first.Vector;
            }
            else if (second == null)
            {
                Application.Message.Debug("VAV・CAVのチェインアイテム設定がおかしい");
                second = MakeChainedItem(2, chains[1]);
                second.Vector = -second.Vector;
            }

            // Unless IsKinkChainedItem holds for the pair, each end is moved half Length along its
            // own vector, and end 2 is made to face opposite end 1; for example, Length 1200 moves
            // each end by 600.
            if (!IsKinkChainedItem(new ChainedItem[] { first, second }))
            {
                var halfLength = Length * 0.5;
                first.Length = halfLength;
                first.Point += first.Vector * halfLength;
                // A spiral-category end becomes a male circular insert connection, with its insert
                // length taken from the 差込み代① property or defaulting to 50; other ends have the
                // connection cleared.
                if (first.Size.IsSpiralDuctCategory())
                {
                    first.ConnectTypeName = "差込み(円形)";
                    first.InsertTypeName = "オス";
                    if (TryGetPropertyValue("差込み代①", ref insertLength1))
                        first.InsertLength = StringConvert.ToDouble(insertLength1);
                    else
                        first.InsertLength = 50.0;
                }
                else
                {
                    first.ConnectTypeName = "";
                    first.InsertTypeName = "";
                    first.InsertLength = 0.0;
                }

                second.Vector = first.Vector * -1.0;
                halfLength = Length * 0.5;
                second.Length = halfLength;
                second.Point += second.Vector * halfLength;
                if (second.Size.IsSpiralDuctCategory())
                {
                    second.ConnectTypeName = "差込み(円形)";
                    second.InsertTypeName = "オス";
                    if (TryGetPropertyValue("差込み代②", ref insertLength2))
                        second.InsertLength = StringConvert.ToDouble(insertLength2);
                    else
                        second.InsertLength = 50.0;
                }
                else
                {
                    second.ConnectTypeName = "";
                    second.InsertTypeName = "";
                    second.InsertLength = 0.0;
                }

                // Any rectangular end turns the spiral-circle flag off through the property.
                if (first.Size.IsRectDuctCategory() || second.Size.IsRectDuctCategory())
                {
                    IsSpiralDuctCircleType = false;
                }
            }

            // With size adjustment on, end 2 takes end 1's size values.
            if (IsAdjustAirVolumeSize)
            {
                second.Size.Value1 = first.Size.Value1;
                second.Size.Value2 = first.Size.Value2;
            }

            items.Add(first);
            items.Add(second);

            // The single-line length is updated from the symbol path, or from the paper symbol
            // path when no symbol path is set.
            var path = GetSymbolPartsPath();
            if (string.IsNullOrEmpty(path))
            {
                path = GetPaperSymbolPath();
            }
            if (!string.IsNullOrEmpty(path))
            {
                UpdateChainedItem_SingleLength(GetPartsItem(path));
            }

            // With size adjustment on, the body size follows end 1: its outer diameter for a
            // spiral-circle body or for a pair of round ends, and otherwise its W and H, exchanged
            // when sizes are swapped.
            if (IsAdjustAirVolumeSize)
            {
                if (IsSpiralDuctCircleType)
                {
                    SetParameter("AirVolumeDiameter", first.Size.OutDiameter.ToString());
                }
                else if (!first.Size.IsRectDuctCategory() && !second.Size.IsRectDuctCategory())
                {
                    SetParameter("AirVolumeWidth", first.Size.OutDiameter.ToString());
                    SetParameter("AirVolumeThickness", first.Size.OutDiameter.ToString());
                }
                else if (IsSizeSwap())
                {
                    SetParameter("AirVolumeWidth", first.Size.H.ToString());
                    SetParameter("AirVolumeThickness", first.Size.W.ToString());
                }
                else
                {
                    SetParameter("AirVolumeWidth", first.Size.W.ToString());
                    SetParameter("AirVolumeThickness", first.Size.H.ToString());
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 部材のサイズ名称を返す
        /// </summary>
        private string PartsSizeName()
        {
            // Builds "<width>×<thickness>×<length>L" or "<diameter>φ×<length>L", followed by end
            // 1's duct size in brackets; with size adjustment on, the body part uses the duct
            // sizes. For example, width 450, thickness 800, length 1200 and a 300 by 200 duct give
            // "450×800×1200L (300×200)".
            var diameter = "";
            var width = "";
            var thickness = "";
            var length = "";
            if (IsSpiralDuctCircleType)
            {
                GetParameter("AirVolumeDiameter", ref diameter);
            }
            else
            {
                GetParameter("AirVolumeWidth", ref width);
                GetParameter("AirVolumeThickness", ref thickness);
            }
            GetParameter("AirVolumeLength", ref length);

            var ductW = "";
            var ductH = "";
            var ductPhi = "";
            GetParameter("Duct_W", ref ductW);
            GetParameter("Duct_H", ref ductH);
            GetParameter("Duct_Phi", ref ductPhi);

            var ductSize = "";
            // The bracketed duct size is left out when end 1 does not exist.
            var item = ChainedItems[1];
            if (item != null)
            {
                if (item.Size.IsRectDuctType())
                    ductSize = string.Format(" ({0}×{1})", ductW, ductH);
                else
                    ductSize = string.Format(" ({0}φ)", ductPhi);
            }

            string ret;
            if (isAdjustAirVolumeSize)
            {
                if (IsSpiralDuctCircleType)
                    ret = ductPhi + "φ" + "×" + length + "L" + ductSize;
                else
                    ret = ductW + "×" + ductH + "×" + length + "L" + ductSize;
            }
            else if (IsSpiralDuctCircleType)
            {
                ret = diameter + "φ" + "×" + length + "L" + ductSize;
            }
            else
            {
                ret = width + "×" + thickness + "×" + length + "L" + ductSize;
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 呼称を返す
        /// </summary>
        private string GetAppellation()
        {
            // Builds the appellation without the duct suffix and with a space before the length,
            // for example "450×800 1200L" or "600φ 1200L".
            var diameter = "";
            var width = "";
            var thickness = "";
            var length = "";
            if (isAdjustAirVolumeSize)
            {
                if (IsSpiralDuctCircleType)
                {
                    GetParameter("Duct_Phi", ref diameter);
                }
                else
                {
                    GetParameter("Duct_W", ref width);
                    GetParameter("Duct_H", ref thickness);
                }
            }
            else if (IsSpiralDuctCircleType)
            {
                GetParameter("AirVolumeDiameter", ref diameter);
            }
            else
            {
                GetParameter("AirVolumeWidth", ref width);
                GetParameter("AirVolumeThickness", ref thickness);
            }
            GetParameter("AirVolumeLength", ref length);

            string ret;
            if (IsSpiralDuctCircleType)
                ret = diameter + "φ" + " " + length + "L";
            else
                ret = width + "×" + thickness + " " + length + "L";
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 用紙記号のパスを返す
        /// </summary>
        private string GetPaperSymbolPath()
        {
            // The paper symbol paths come from the built-in VAV or CAV symbol ids.
            string ret;
            if (IsVAV())
                ret = ValleLia.Tools.PartsID.GetVAVSymbolPartsID().FullID;
            else
                ret = ValleLia.Tools.PartsID.GetCAVSymbolPartsID().FullID;
            GC.KeepAlive(this);
            return ret;
        }

        private ValleLia.Primitives.Primitives GetPrimitivesDouble(IDrawingSurface drawingSurface, bool rev, bool isSingle)
        {
            // Spiral-circle bodies draw a cylinder, and all others draw a box.
            if (IsSpiralDuctCircleType)
            {
                return GetPrimitivesDoubleCircle(drawingSurface, rev, isSingle);
            }
            return GetPrimitivesDoubleRectangle(drawingSurface, rev, isSingle);
        }

        /// <summary>
        /// 矩形本体のプリメティブを返す
        /// </summary>
        private ValleLia.Primitives.Primitives GetPrimitivesDoubleRectangle(IDrawingSurface drawingSurface, bool rev, bool isSingle)
        {
            var prims = new ValleLia.Primitives.Primitives();
            var cube = CreateAirVolumePrimitiveForRectangle();
            prims.Add("cube", cube);

            // Flanges are drawn only when size adjustment is on, at least one end is rectangular,
            // and the drawing is not single-line.
            var isFlangeShow = IsAdjustAirVolumeSize
                && (get_ChainedItem(1).Size.IsRectDuctCategory() || get_ChainedItem(2).Size.IsRectDuctCategory());

            if (isSingle)
            {
                isFlangeShow = false;
            }
            else if (isFlangeShow)
            {
                Flange.Create(prims, "FlangeS", this, get_ChainedItem(1), drawingSurface);
                Flange.Create(prims, "FlangeE", this, get_ChainedItem(2), drawingSurface);
                // After the flanges are added on screen surfaces, isFlangeShow becomes whether the
                // viewport's flange type is Flange3, which decides whether the arrows are
                // shortened by the flange length. Bitmap and printer surfaces keep true.
                if (drawingSurface != null && drawingSurface.Type != DrawingSurfaceType.Bitmap && drawingSurface.Type != DrawingSurfaceType.Printer)
                {
                    isFlangeShow = get_FlangeType(drawingSurface.ViewportID) == FacilityEntity.FlangeTypeFlag.Flange3;
                }
            }

            CreateTrianglePrimitiveForRectangle(prims, isFlangeShow, rev, cube, drawingSurface);
            // The control device is left out of single-line drawings.
            if (IsControlDeviceSize && !isSingle)
            {
                prims.Add("ControlDevice", CreateControlDevicePrimitive(false));
            }
            GC.KeepAlive(this);
            return prims;
        }

        private Cube CreateAirVolumePrimitiveForRectangle()
        {
            var cube = new Cube();
            cube.HideShapeOfLower = false;
            cube.HideShapeOfUpper = false;
            // The box starts at the face half Length behind the alignment point and extends Length
            // along Vector; the face is Thickness wide along YVector and Width high.
            cube.Depth = Length;

            var align = PartsAlignmentInfo;
            cube.ShapeOfLower.Center = align.Point - align.Vector * Length * 0.5;
            cube.ShapeOfLower.Normal = align.Vector;
            cube.ShapeOfLower.Vector = align.YVector;
            cube.ShapeOfLower.Width = Thickness;
            cube.ShapeOfLower.Height = Width;
            return cube;
        }

        /// <summary>
        /// 矩形本体の流れ方向を示す三角形を作成する
        /// </summary>
        private void CreateTrianglePrimitiveForRectangle(ValleLia.Primitives.Primitives prims, bool isFlangeShow, bool rev, Cube cube, IDrawingSurface drawingSurface)
        {
            // Draws four triangles, one on each edge of the start face, pointing along the body to
            // show the flow direction; VAV triangles are filled.
            var flangeLength = 0.0;
            var flangeWidth = 0.0;
            var flangeThickness = 0.0;
            if (isFlangeShow)
            {
                // Flange sizes come from end 1, and only when flanges are shown; otherwise the
                // offsets stay 0.
                GetFlangeSize(get_ChainedItem(1), ref flangeLength, ref flangeWidth, ref flangeThickness);
            }

            var rect = cube.ShapeOfLower;
            // For reversed flow the triangles start from the other face of the cube, whose normal
            // is negated so they point back along the body.
            if (rev)
            {
                rect = cube.ShapeOfUpper;
            }
            var edges = rect.GetEdgePointArray();
            if (rev)
            {
                rect.Normal *= -1.0;
            }

            var viewport = drawingSurface as Viewport;
            for (int i = 0; i < 4; i++)
            {
                // next wraps around, so edge 3 joins corner 3 to corner 0.
                var next = (i + 1 <= 3) ? i + 1 : 0;
                var triangle = new TriangleFace();
                if (IsVAV())
                {
                    ((Primitive)triangle).Paint = PaintFlags.Fill;
                }

                var direction = (edges[next] - edges[i]).UnitVector();
                if (rev)
                {
                    direction = -direction;
                }
                // side is perpendicular to the edge and to the face normal. A triangle is skipped
                // when Point.Valvavan of the viewport normal and side is negative, and
                // non-viewport surfaces draw all four.
                var side = Point.Cross(direction, rect.Normal).UnitVector();

                if (viewport == null || !(Point.Valvavan(viewport.Normal, side) < 0.0))
                {
                    // The base sits on the edge moved flangeLength into the body, and the apex is
                    // the edge midpoint moved Depth minus flangeLength; with no flange the apex
                    // reaches the opposite face.
                    var point1 = edges[i] + rect.Normal * flangeLength;
                    var point2 = edges[next] + rect.Normal * flangeLength;
                    var point3 = (edges[i] + edges[next]) * 0.5 + rect.Normal * (cube.Depth - flangeLength);
                    triangle.Shape.SetPoint(direction, side, point1, point2, point3);
                    prims.Add("Triangle" + i, triangle);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 円形本体のプリメティブを返す
        /// </summary>
        private ValleLia.Primitives.Primitives GetPrimitivesDoubleCircle(IDrawingSurface drawingSurface, bool rev, bool isSingle)
        {
            var prims = new ValleLia.Primitives.Primitives();
            var cylinder = CreateAirVolumePrimitiveForCircle();
            // The cylinder is added under the key cylinderLean1, followed by the flow marker and,
            // outside single-line mode, the control device.
            prims.Add("cylinderLean1", cylinder);
            CreateTrianglePrimitiveForCircle(prims, rev, drawingSurface);
            if (IsControlDeviceSize && !isSingle)
            {
                prims.Add("ControlDevice", CreateControlDevicePrimitive(true));
            }
            GC.KeepAlive(this);
            return prims;
        }

        private CylinderLean CreateAirVolumePrimitiveForCircle()
        {
            var cylinder = new CylinderLean();
            cylinder.HideShapeOfLower = false;
            cylinder.HideShapeOfUpper = false;
            cylinder.Depth = Length;

            var align = PartsAlignmentInfo;
            // A cylinder of radius Diameter/2 starts at the face half Length behind the alignment
            // point and extends Length along Vector, with equal end radii.
            cylinder.ShapeOfLower.Center = align.Point - align.Vector * Length * 0.5;
            cylinder.ShapeOfLower.Normal = align.Vector;
            cylinder.ShapeOfLower.Vector = align.YVector;
            var radius = Diameter * 0.5;
            cylinder.ShapeOfLower.Radius = radius;
            cylinder.RadiusOfUpper = radius;
            cylinder.OffsetOfXVector = 0.0;
            cylinder.OffsetOfYVector = 0.0;
            return cylinder;
        }

        /// <summary>
        /// 円形本体の流れ方向を示す形状を作成する
        /// </summary>
        private void CreateTrianglePrimitiveForCircle(ValleLia.Primitives.Primitives prims, bool rev, IDrawingSurface drawingSurface)
        {
            var viewport = drawingSurface as Viewport;
            // Flow markers are drawn only on viewports.
            if (viewport != null)
            {
                var viewNormal = viewport.Normal;
                // When the view is along neither YVector nor Normal, a cone is drawn unless the
                // view looks straight down the axis, in which case nothing is drawn; when the view
                // is along YVector or Normal, a flat triangle is drawn instead.
                if (!viewNormal.IsParallel(YVector) && !viewNormal.IsParallel(Normal))
                {
                    if (!viewNormal.IsParallel(Vector))
                    {
                        var cone = new CylinderLean();
                        if (IsVAV())
                        {
                            ((Primitive)cone).Paint = PaintFlags.Fill;
                        }
                        cone.HideShapeOfLower = false;
                        cone.HideShapeOfUpper = false;
                        cone.Depth = Length;

                        // The cone's base face sits half Length behind the centre along the flow
                        // vector, which is negated for reversed flow.
                        var vector = PartsAlignmentInfo.Vector;
                        if (rev)
                        {
                            vector = -vector;
                        }
                        cone.ShapeOfLower.Center = PartsAlignmentInfo.Point - vector * (Length * 0.5);
                        cone.ShapeOfLower.Normal = vector;
                        cone.ShapeOfLower.Vector = PartsAlignmentInfo.YVector;

                        var radius = Diameter * 0.5;
                        cone.ShapeOfLower.Radius = radius;
                        // The narrow end's radius is 1, or the full radius if that is smaller; for
                        // example, Diameter 600 tapers from 300 to 1.
                        cone.RadiusOfUpper = (radius > 1.0) ? 1.0 : radius;
                        cone.OffsetOfXVector = 0.0;
                        cone.OffsetOfYVector = 0.0;
                        ((Primitive)cone).HL_NotHiddenInEntity = true;
                        prims.Add("cylinderLean2", cone);
                    }
                }
                else
                {
                    var triangle = new TriangleFace();
                    if (IsVAV())
                    {
                        ((Primitive)triangle).Paint = PaintFlags.Fill;
                    }

                    var vector = Vector;
                    if (rev)
                    {
                        vector = -vector;
                    }
                    var normal = Normal;
                    // The triangle lies in the plane facing the viewer: Normal by default, or
                    // YVector when the view is along YVector.
                    if (viewNormal.IsParallel(YVector))
                    {
                        normal = YVector;
                    }
                    var side = Point.Cross(vector, normal).UnitVector();

                    // The apex is half Length ahead of BasePoint along the flow, and the two base
                    // corners are half Length behind it, offset by half Width to each side.
                    var top = BasePoint + vector * (Length * 0.5);
                    var left = BasePoint - vector * (Length * 0.5);
                    left -= side * Width * 0.5;
                    var right = BasePoint - vector * (Length * 0.5);
                    right += side * Width * 0.5;

                    triangle.Shape.SetPoint(vector, normal, top, left, right);
                    ((Primitive)triangle).HL_NotHiddenInEntity = true;
                    prims.Add("triangle", triangle);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 制御機器のプリメティブを作成する
        /// </summary>
        private Cube CreateControlDevicePrimitive(bool isCircle)
        {
            // The control device box sits on the YVector side of the body. size is Diameter or
            // Thickness, and the box's face centre is half that size from the alignment point
            // along YVector; for example, Thickness 450 puts it 225 away.
            var size = isCircle ? Diameter : Thickness;
            var cube = new Cube();

            var align = PartsAlignmentInfo;
            cube.ShapeOfLower.Normal = align.YVector;
            cube.ShapeOfLower.Vector = align.Vector;
            cube.ShapeOfLower.Center = align.Point + align.YVector * (size * 0.5);
            // Depth ControlDeviceW extends outward along YVector, while the face is ControlDeviceL
            // along Vector and ControlDeviceH high.
            cube.Depth = ControlDeviceW;
            cube.ShapeOfLower.Width = ControlDeviceL;
            cube.ShapeOfLower.Height = ControlDeviceH;
            return cube;
        }
    }
}
