/*
 * Wraps a variable cylinder primitive as an editable drawing entity, and edits call Backup before
 * they write to that primitive. The radius, deflection, straight-length and Y-offset setters round
 * the value and then re-apply BasePoint, so the point chosen by ArrangeBaseID stays where it was
 * while the shape changes. Derived points such as the face centers, edge points, focus point and
 * deflection point are computed from the primitive's ellipses. They feed GetParameter, the search
 * points and the trackers, and the tracker names come back as the Name read by
 * ModifyRadiusOfCircle, ModifyOnAxis, ModifyOnPlane and ModifyAngle. Stretch finds which of the
 * eight face edge points lie inside the selection, turns that into a list of stretch type codes,
 * and runs helpers that change radii, deflections and straight lengths and move the lower face
 * center. CheckParameters states the limits these edits try to keep, for example that each
 * deflection is at least the opposite face's radius.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml;

using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Primitives;
using Ellipse = ValleLia.Math.Ellipse;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// Marked Serializable. The entity-specific state is held in two instance fields: the primitive
    /// and the arrange base ID.
    /// </summary>
    [Serializable()]
    public class CylinderVarious : CommonEntity, IMove, IRotate, IScale, IReverse, IMeasure, ICreatePrimitiveList, IModifyOnAxis, IModifyRadiusOfCircle, IModifyAngle, IModifyOnPlane,
        IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType, IStretch
    {
        /// <summary>
        /// Holds all geometry and style of the entity; nearly every property reads or writes
        /// through it. In this class, positions change either through ShapeOfLower.Center or
        /// through the primitive's own Move, Rotate, Scale and Reverse. ShapeOfUpper and the two
        /// pass ellipses are only read here, never assigned.
        /// </summary>
        private ValleLia.Primitives.CylinderVarious primitive;

        /// <summary>
        /// Selects which face center BasePoint reports and moves: 0 is the lower center and 1 is
        /// the upper center. It lives on the entity rather than on the primitive, so Copy, Read and
        /// Write each handle it separately from the primitive.
        /// </summary>
        private int arrangeBaseID;


        /// <summary>
        /// CylinderVariousを初期化します
        /// </summary>
        public CylinderVarious()
            : base()
        {
            // Creates the primitive once per instance so that the property accessors can use it
            // without a null check; Copy later overwrites its contents instead of replacing the
            // object.
            this.primitive = new ValleLia.Primitives.CylinderVarious();
        }


        #region プロパティ


        /// <summary>
        /// ベクトルを指します
        /// </summary>
        public Math.Point Vector
        {
            get
            {
                return this.primitive.ShapeOfLower.Vector;
            }
            set
            {
                // An equal value returns early, so a no-op assignment records no Backup. Most
                // setters below follow the same order: compare, return if unchanged, Backup, then
                // assign.
                if (this.Vector == value)
                {
                    // GC.KeepAlive only keeps this instance reachable up to the call. It does not
                    // change any value returned or stored, here or in the many other members that
                    // use it.
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();

                this.primitive.ShapeOfLower.Vector = value;
            }
        }


        public Math.Point YVector
        {
            get
            {
                Math.Point vector = this.Vector;
                // The Y direction is the cross product of Normal and Vector. For example, Normal
                // (0,0,1) with Vector (1,0,0) gives (0,1,0). Height stretches and the top and
                // bottom trackers move along this direction.
                Math.Point yvector = Math.Point.Cross(this.Normal, vector);

                GC.KeepAlive(this);
                return yvector;
            }
        }


        public Math.Point Normal
        {
            get
            {
                return this.primitive.ShapeOfLower.Normal;
            }
            set
            {
                if (this.Normal == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();

                this.primitive.ShapeOfLower.Normal = value;
            }
        }


        public override short PenColor
        {
            get
            {
                return this.primitive.PenColor;
            }
            set
            {
                if (this.PenColor == value)
                {
                    return;
                }
                this.Backup();
                this.primitive.PenColor = value;
            }
        }


        public override short PenWidth
        {
            get
            {
                return this.primitive.PenWidth;
            }
            set
            {
                if (this.PenWidth == value)
                {
                    return;
                }
                this.Backup();
                this.primitive.PenWidth = value;
            }
        }


        public override short PenPattern
        {
            get
            {
                return this.primitive.PenPattern;
            }
            set
            {
                if (this.PenPattern == value)
                {
                    return;
                }
                this.Backup();
                this.primitive.PenPattern = value;
            }
        }


        public override short HatchStyle
        {
            get
            {
                return this.primitive.HatchStyle;
            }
            set
            {
                if (this.primitive.HatchStyle == value)
                {
                    return;
                }
                this.Backup();
                this.primitive.HatchStyle = value;
                // Changing the style also replaces the pitch with the style's default from
                // GetHatchPitch, so a pitch set earlier for another style is discarded.
                this.primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(this.primitive.HatchStyle);
                GC.KeepAlive(this);
            }
        }


        public override short HatchStyleType
        {
            get
            {
                short hatchStyleType = Application.HatchStyles.GetHatchStyleType(this.primitive.HatchStyle);
                GC.KeepAlive(this);
                return hatchStyleType;
            }
            set
            {
                // The type is turned into a concrete style ID through GetNearID, using the current
                // effective pitch. The stored style changes only if that ID differs from the
                // present one.
                short hatchStyle = Application.HatchStyles.GetNearID(value, this.HatchPitch);
                if (this.primitive.HatchStyle == hatchStyle)
                {
                    return;
                }
                this.Backup();
                this.primitive.HatchStyle = hatchStyle;
                ValleLia.Primitives.CylinderVarious cylinderVarious = this.primitive;
                short hatchStyle2 = cylinderVarious.HatchStyle;
                // A positive style whose stored pitch is below 0.1 gets the style's default pitch.
                // Below 0.1 counts as "no pitch" throughout these hatch accessors.
                if (hatchStyle2 > 0)
                {
                    if (cylinderVarious.HatchPitch < 0.1f)
                    {
                        this.primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle2);
                    }
                }
                GC.KeepAlive(this);
            }
        }


        public override float HatchPitch
        {
            get
            {
                float hatchPitch;
                ValleLia.Primitives.CylinderVarious cylinderVarious = this.primitive;
                hatchPitch = cylinderVarious.HatchPitch;
                // A stored pitch below 0.1 is reported as the default pitch of the current style,
                // so readers never see an unset pitch. For example, a stored 0 on a style whose
                // default is 2.5 reads as 2.5.
                if (hatchPitch < 0.1f)
                {
                    short hatchStyle = cylinderVarious.HatchStyle;
                    hatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
                }
                GC.KeepAlive(this);
                return hatchPitch;
            }
            set
            {
                // Values below 0.1 and unchanged values are ignored without a Backup.
                if (this.primitive.HatchPitch != value && !(value < 0.1f))
                {
                    this.Backup();
                    this.primitive.HatchPitch = value;
                    // After the pitch is stored, the style is chosen again with GetNearID from the
                    // current type and the new pitch, so the style ID follows the pitch.
                    this.primitive.HatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
                    GC.KeepAlive(this);
                }
            }
        }


        public override short HatchWidth
        {
            get
            {
                short hatchWidth = this.primitive.HatchWidth;
                // A stored width of 0 reads as 1.
                return (short)((hatchWidth == 0) ? 1 : hatchWidth);
            }
            set
            {
                // A width of 0 is rejected along with unchanged values, so the stored width only
                // moves to non-zero values through this setter.
                if (this.primitive.HatchWidth != value && value != 0)
                {
                    this.Backup();
                    this.primitive.HatchWidth = value;
                }
            }
        }


        public override PaintFlags Paint
        {
            get
            {
                PaintFlags paint = this.primitive.Paint;
                GC.KeepAlive(this);
                return paint;
            }
            set
            {
                if (this.primitive.Paint == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                this.primitive.Paint = value;
                GC.KeepAlive(this);
            }
        }


        public override uint CGColor
        {
            get
            {
                return this.primitive.CGColor;
            }
            set
            {
                if (this.primitive.CGColor != value)
                {
                    this.Backup();
                    this.primitive.CGColor = value;
                }
            }
        }


        /// <summary>
        /// バリアスの種類を指します
        /// </summary>
        public ValleLia.Primitives.CylinderVarious.TypeFlag Type
        {
            get
            {
                return this.primitive.Type;
            }
            set
            {
                if (this.Type == value)
                {
                    return;
                }
                this.Backup();

                this.primitive.Type = value;
            }
        }


        /// <summary>
        /// 上面側の半径
        /// </summary>
        public double RadiusOfUpper
        {
            get
            {
                return this.primitive.XRadiusOfUpper;
            }
            set
            {
                // Rounding with Calc.RoundEntity happens before the comparison, so a value that
                // rounds to the current radius is treated as unchanged and records no Backup.
                value = Calc.RoundEntity(value);

                if (this.RadiusOfUpper == value)
                {
                    return;
                }
                this.Backup();

                // BasePoint is captured before the shape change and assigned back afterwards. With
                // ArrangeBaseID 1 the upper center can shift when the shape changes, and
                // re-assigning BasePoint moves the lower center so that the upper center returns
                // to its old place. With ID 0 the lower center is unaffected and the re-assignment
                // returns early.
                Math.Point BasePoint = this.BasePoint;

                // The upper X and Y radii are always written together with the same value, so the
                // upper face is set as a circle.
                this.primitive.XRadiusOfUpper = value;
                this.primitive.YRadiusOfUpper = value;

                this.BasePoint = BasePoint;
            }
        }


        /// <summary>
        /// 下面の半径。下面側の円中心のX軸半径を指します
        /// </summary>
        public double RadiusOfLower
        {
            get
            {
                return this.primitive.ShapeOfLower.XRadius;
            }
            set
            {
                // Same rounding, early return and BasePoint re-anchoring as RadiusOfUpper; both
                // lower radii are written with one value.
                value = Calc.RoundEntity(value);

                if (this.RadiusOfLower == value)
                {
                    return;
                }
                this.Backup();

                Math.Point BasePoint = this.BasePoint;

                this.primitive.ShapeOfLower.XRadius = value;
                this.primitive.ShapeOfLower.YRadius = value;

                this.BasePoint = BasePoint;
            }
        }


        /// <summary>
        /// 上部側の偏差
        /// </summary>
        public double DeflectionOfUpper
        {
            get
            {
                return this.primitive.DeflectionOfUpper;
            }
            set
            {
                value = Calc.RoundEntity(value);

                if (this.DeflectionOfUpper == value)
                {
                    return;
                }
                this.Backup();

                // Re-anchors BasePoint around the change in the same way as the radius setters.
                Math.Point BasePoint = this.BasePoint;
                this.primitive.DeflectionOfUpper = value;
                this.BasePoint = BasePoint;
            }
        }


        /// <summary>
        /// 下部側の偏差
        /// </summary>
        public double DeflectionOfLower
        {
            get
            {
                return this.primitive.DeflectionOfLower;
            }
            set
            {
                value = Calc.RoundEntity(value);

                if (this.DeflectionOfLower == value)
                {
                    return;
                }
                this.Backup();

                Math.Point BasePoint = this.BasePoint;

                this.primitive.DeflectionOfLower = value;
                this.BasePoint = BasePoint;
            }
        }


        /// <summary>
        /// YVector方向へのオフセット値
        /// </summary>
        public double OffsetOfYVector
        {
            get
            {
                return this.primitive.OffsetOfYVector;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (this.OffsetOfYVector == value)
                {
                    return;
                }
                this.Backup();
                // The Y offset shifts the deflection point by half its value along the lower
                // face's Y vector (see DeflectionPoint), and BasePoint is re-anchored around the
                // change.
                Math.Point BasePoint = this.BasePoint;
                this.primitive.OffsetOfYVector = value;
                this.BasePoint = BasePoint;
            }
        }


        /// <summary>
        /// 上部側の直部長さ
        /// </summary>
        public double StraightOfUpper
        {
            get
            {
                return this.primitive.StraightOfUpper;
            }
            set
            {
                value = Calc.RoundEntity(value);

                if (this.StraightOfUpper == value)
                {
                    return;
                }
                this.Backup();

                // Re-anchors BasePoint around the change in the same way as the radius setters.
                Math.Point BasePoint = this.BasePoint;

                this.primitive.StraightOfUpper = value;
                this.BasePoint = BasePoint;
            }
        }


        /// <summary>
        /// 下部側の直部長さ
        /// </summary>
        public double StraightOfLower
        {
            get
            {
                return this.primitive.StraightOfLower;
            }
            set
            {
                value = Calc.RoundEntity(value);

                if (this.StraightOfLower == value)
                {
                    return;
                }
                this.Backup();

                // Re-anchors BasePoint around the change in the same way as the radius setters.
                Math.Point BasePoint = this.BasePoint;

                this.primitive.StraightOfLower = value;
                this.BasePoint = BasePoint;
            }
        }


        /// <summary>
        /// 傾き角度
        /// </summary>
        public double Theta
        {
            get
            {
                return this.primitive.Theta;
            }
            set
            {
                value = Calc.RoundEntity(value);

                if (this.Theta == value)
                {
                    return;
                }

                this.Backup();

                // This setter stores any rounded angle. The ±135 range is enforced in this class
                // only by ModifyAngle's clamp and reported by CheckParameters.
                this.primitive.Theta = value;
            }
        }


        /// <summary>
        /// 下部側の表示を隠します
        /// </summary>
        public bool HideShapeOfLower
        {
            get
            {
                return this.primitive.HideShapeOfLower;
            }
            set
            {
                if (this.HideShapeOfLower == value)
                {
                    return;
                }
                this.Backup();

                this.primitive.HideShapeOfLower = value;
            }
        }


        /// <summary>
        /// 上部側の表示を隠します
        /// </summary>
        public bool HideShapeOfUpper
        {
            get
            {
                return this.primitive.HideShapeOfUpper;
            }
            set
            {
                if (this.HideShapeOfUpper == value)
                {
                    return;
                }
                this.Backup();

                this.primitive.HideShapeOfUpper = value;
            }
        }


        /// <summary>
        /// バリアス立体の生成・移動基準の位置IDを取得設定します
        /// </summary>
        public int ArrangeBaseID
        {
            get
            {
                return this.arrangeBaseID;
            }
            set
            {
                if (this.arrangeBaseID == value)
                {
                    return;
                }
                this.Backup();

                // Only the reference choice changes; no geometry moves. Afterwards BasePoint
                // reports, and its setter moves, the other face center.
                this.arrangeBaseID = value;
            }
        }


        /// <summary>
        /// 配置基準点をﾜｰﾙﾄﾞ座標系の座標圏内で指します
        /// </summary>
        public override Math.Point BasePoint
        {
            get
            {
                // ID 0 reports the lower face center and ID 1 the upper face center. Any other ID
                // falls back to the lower center.
                switch (this.ArrangeBaseID)
                {
                    case 0:
                        return this.CenterPointOfLower;
                    case 1:
                        return this.CenterPointOfUpper;
                }
                return this.CenterPointOfLower;
            }
            set
            {
                if (this.BasePoint == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();

                // Both cases write only ShapeOfLower.Center, so the whole solid is placed through
                // the lower face.
                switch (this.ArrangeBaseID)
                {
                    case 0:
                        this.primitive.ShapeOfLower.Center = value;
                        break;
                    case 1:
                        {
                            // For ID 1 the current offset from the lower center to the upper
                            // center is subtracted from the target. For example, lower (0,0,0),
                            // upper (0,0,50) and a new value (10,0,50) put the lower center at
                            // (10,0,0).
                            Math.Point difference = this.CenterPointOfUpper - this.CenterPointOfLower;
                            Math.Point temp = value - difference;
                            this.primitive.ShapeOfLower.Center = temp;
                        }
                        break;
                }
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// 焦点位置
        /// </summary>
        public Math.Point FocusPoint
        {
            get
            {
                // The focus lies on the upper face normal, DeflectionOfUpper behind the upper
                // center. With the upper center at (0,0,50), normal (0,0,1) and deflection 20, it
                // is (0,0,30).
                Math.Point Evector = this.primitive.ShapeOfUpper.Normal * this.primitive.DeflectionOfUpper;
                Math.Point I = this.primitive.ShapeOfUpper.Center - Evector;

                GC.KeepAlive(this);

                return I;
            }
            set
            {
                Math.Point range = this.FocusPoint;
                if (range.IsNear(value))
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();

                // Moving the focus point translates the whole solid: the offset from the current
                // focus is added to BasePoint. Shape values stay as they are. A target within
                // IsNear of the current point is ignored.
                Math.Point s = this.FocusPoint;
                Math.Point ofset = value - s;
                Math.Point newBasePoint = this.BasePoint + ofset;
                this.BasePoint = newBasePoint;

                GC.KeepAlive(this);
                return;
            }
        }


        /// <summary>
        /// 中心点位置
        /// </summary>
        public Math.Point CenterPoint
        {
            get
            {
                Math.Point point = new Math.Point();
                // Below 5 degrees of tilt the lower center is used as the center point. This
                // avoids dividing by the tangent of a half angle near zero, which is exactly zero
                // at Theta 0.
                if (System.Math.Abs(this.primitive.Theta) >= 5.0)
                {
                    Math.Point centerOfPassLower = this.primitive.ShapeOfPassLower.Center;
                    ValleLia.Primitives.CylinderVarious cylinderVarious = this.primitive;
                    double deflectionOfLower = cylinderVarious.DeflectionOfLower;
                    // Back distance is DeflectionOfLower / tan(Theta/2), measured back along the
                    // lower vector from the pass-lower center. For Theta 90 and deflection 10, tan
                    // 45° = 1, so the point lies 10 behind. A negative Theta gives a negative
                    // tangent, so the point lies ahead instead.
                    double backDistance = deflectionOfLower / System.Math.Tan(Angle.ToRadian(cylinderVarious.Theta * 0.5));
                    Math.Point vector = this.primitive.ShapeOfLower.Vector;
                    Math.Point vector2 = vector * backDistance;
                    point = centerOfPassLower - vector2;
                }
                else
                {
                    point = this.primitive.ShapeOfLower.Center;
                }
                return point;
            }
            set
            {
                Math.Point centerPoint = this.CenterPoint;
                if (centerPoint.IsNear(value))
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();

                Math.Point point = this.CenterPoint;
                Math.Point ofset = value - point;
                Math.Point newBasePoint = this.BasePoint + ofset;
                this.BasePoint = newBasePoint;
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// 下面の偏差位置
        /// </summary>
        public Math.Point DeflectionPoint
        {
            get
            {
                ValleLia.Primitives.CylinderVarious cylinderVarious = this.primitive;
                // Starts at the lower center, goes along the lower normal by StraightOfLower +
                // DeflectionOfLower, then sideways by half the Y offset. Center (0,0,0), normal
                // (0,0,1), straight 20, deflection 30, offset 10 and Y vector (0,1,0) give
                // (0,5,50).
                Math.Point BasePoint = cylinderVarious.ShapeOfLower.Normal * (cylinderVarious.StraightOfLower + cylinderVarious.DeflectionOfLower);
                Math.Point yvector = this.primitive.ShapeOfLower.YVector * (this.primitive.OffsetOfYVector * 0.5);
                Math.Point I = this.primitive.ShapeOfLower.Center + BasePoint + yvector;

                GC.KeepAlive(this);
                return I;
            }
            set
            {
                Math.Point deflectionPoint = this.DeflectionPoint;
                if (deflectionPoint.IsNear(value))
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();

                Math.Point point = this.DeflectionPoint;
                // Like the other point setters, this translates the whole solid by the difference
                // and leaves the shape values alone.
                Math.Point ofset = value - point;
                Math.Point newBasePoint = this.BasePoint + ofset;
                this.BasePoint = newBasePoint;
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// 上面側の断面の中心位置
        /// </summary>
        public Math.Point CenterPointOfUpper
        {
            get
            {
                Math.Point I = this.primitive.ShapeOfUpper.Center;

                GC.KeepAlive(this);
                return I;
            }
            set
            {
                Math.Point centerPointOfUpper = this.CenterPointOfUpper;
                if (centerPointOfUpper.IsNear(value))
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();

                // The upper center cannot be written directly, so the difference is applied
                // through BasePoint, which moves the lower center and carries the upper face with
                // it.
                Math.Point point = this.CenterPointOfUpper;
                Math.Point ofset = value - point;
                Math.Point newBasePoint = this.BasePoint + ofset;
                this.BasePoint = newBasePoint;
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// 下面側の円中心位置
        /// </summary>
        public Math.Point CenterPointOfLower
        {
            get
            {
                return this.primitive.ShapeOfLower.Center;
            }
            set
            {
                Math.Point centerPointOfLower = this.CenterPointOfLower;
                if (centerPointOfLower.IsNear(value))
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();

                // Same translation approach as the other point setters, applied through BasePoint.
                Math.Point point = this.CenterPointOfLower;
                Math.Point ofset = value - point;
                Math.Point newBasePoint = this.BasePoint + ofset;
                this.BasePoint = newBasePoint;
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// 上面の軌跡楕円の円中心位置
        /// </summary>
        public Math.Point CenterPointOfPassUpper
        {
            get
            {
                Math.Point I = this.primitive.ShapeOfPassUpper.Center;

                GC.KeepAlive(this);
                return I;
            }
        }


        /// <summary>
        /// 下面の軌跡楕円の円中心位置
        /// </summary>
        public Math.Point CenterPointOfPassLower
        {
            get
            {
                Math.Point I = this.primitive.ShapeOfPassLower.Center;

                GC.KeepAlive(this);
                return I;
            }
        }


        /// <summary>
        /// 下面の右側端位置
        /// </summary>
        public Math.Point RightPointOfLower
        {
            get
            {
                // Edge indices 0 to 3 are right, top, left and bottom here. CreateTrackers pairs
                // them with +Vector, +YVector, -Vector and -YVector respectively, and the same
                // indices apply to the upper and pass ellipses below.
                Math.Point I = this.primitive.ShapeOfLower.get_Edge(0);

                GC.KeepAlive(this);
                return I;
            }
        }


        /// <summary>
        /// 下面の上部側端位置
        /// </summary>
        public Math.Point TopPointOfLower
        {
            get
            {
                Math.Point I = this.primitive.ShapeOfLower.get_Edge(1);

                GC.KeepAlive(this);
                return I;
            }
        }


        /// <summary>
        /// 下面の左側端位置
        /// </summary>
        public Math.Point LeftPointOfLower
        {
            get
            {
                Math.Point I = this.primitive.ShapeOfLower.get_Edge(2);

                GC.KeepAlive(this);
                return I;
            }
        }


        /// <summary>
        /// 下面の下部側端位置
        /// </summary>
        public Math.Point BottomPointOfLower
        {
            get
            {
                Math.Point I = this.primitive.ShapeOfLower.get_Edge(3);

                GC.KeepAlive(this);
                return I;
            }
        }


        /// <summary>
        /// 上面の右側端位置
        /// </summary>
        public Math.Point RightPointOfUpper
        {
            get
            {
                Math.Point I = this.primitive.ShapeOfUpper.get_Edge(0);

                GC.KeepAlive(this);
                return I;
            }
        }


        /// <summary>
        ///  上面の上部側端位置
        /// </summary>
        public Math.Point TopPointOfUpper
        {
            get
            {
                Math.Point I = this.primitive.ShapeOfUpper.get_Edge(1);

                GC.KeepAlive(this);
                return I;
            }
        }


        /// <summary>
        /// 上面の左側端位置
        /// </summary>
        public Math.Point LeftPointOfUpper
        {
            get
            {
                Math.Point I = this.primitive.ShapeOfUpper.get_Edge(2);

                GC.KeepAlive(this);
                return I;
            }
        }


        /// <summary>
        /// 上面の下部側端位置
        /// </summary>
        public Math.Point BottomPointOfUpper
        {
            get
            {
                Math.Point I = this.primitive.ShapeOfUpper.get_Edge(3);

                GC.KeepAlive(this);
                return I;
            }
        }


        /// <summary>
        /// 下面の軌跡楕円の右側端位置
        /// </summary>
        public Math.Point RightPointOfPassLower
        {
            get
            {
                Math.Point I = this.primitive.ShapeOfPassLower.get_Edge(0);

                GC.KeepAlive(this);
                return I;
            }
        }


        /// <summary>
        /// 下面の軌跡楕円の上部側端位置
        /// </summary>
        public Math.Point TopPointOfPassLower
        {
            get
            {
                Math.Point I = this.primitive.ShapeOfPassLower.get_Edge(1);

                GC.KeepAlive(this);
                return I;
            }
        }


        /// <summary>
        /// 下面の軌跡楕円の左側端位置
        /// </summary>
        public Math.Point LeftPointOfPassLower
        {
            get
            {
                Math.Point I = this.primitive.ShapeOfPassLower.get_Edge(2);

                GC.KeepAlive(this);
                return I;
            }
        }


        /// <summary>
        /// 下面の軌跡楕円の下部側端位置
        /// </summary>
        public Math.Point BottomPointOfPassLower
        {
            get
            {
                Math.Point I = this.primitive.ShapeOfPassLower.get_Edge(3);

                GC.KeepAlive(this);
                return I;
            }
        }


        /// <summary>
        /// 上面の軌跡楕円の右側端位置
        /// </summary>
        public Math.Point RightPointOfPassUpper
        {
            get
            {
                Math.Point I = this.primitive.ShapeOfPassUpper.get_Edge(0);

                GC.KeepAlive(this);
                return I;
            }
        }


        /// <summary>
        /// 上面の軌跡楕円の上部側端位置
        /// </summary>
        public Math.Point TopPointOfPassUpper
        {
            get
            {
                Math.Point I = this.primitive.ShapeOfPassUpper.get_Edge(1);

                GC.KeepAlive(this);
                return I;
            }
        }


        /// <summary>
        /// 上面の軌跡楕円の左側端位置
        /// </summary>
        public Math.Point LeftPointOfPassUpper
        {
            get
            {
                Math.Point I = this.primitive.ShapeOfPassUpper.get_Edge(2);

                GC.KeepAlive(this);
                return I;
            }
        }


        /// <summary>
        /// 上面の軌跡楕円の下部側端位置
        /// </summary>
        public Math.Point BottomPointOfPassUpper
        {
            get
            {
                Math.Point I = this.primitive.ShapeOfPassUpper.get_Edge(3);

                GC.KeepAlive(this);
                return I;
            }
        }


        /// <summary>
        /// 基準点から指定度数所の下面の円周点を指す
        /// </summary>
        /// <param name="angle"></param>
        public Math.Point OnLineCircumOfLower(double angle)
        {
            // The angle is passed unchanged to the lower ellipse. GetParameter supplies it from
            // the bracketed number in an "OnLineOfLower" name.
            Math.Point I = this.primitive.ShapeOfLower.GetPointInCircumference(angle);

            GC.KeepAlive(this);
            return I;
        }


        /// <summary>
        /// 基準点から指定度数所の上面の円周点を指す
        /// </summary>
        /// <param name="angle"></param>
        [System.Runtime.CompilerServices.IndexerName("OnLineCircumOfUpper")]
        public Math.Point this[double angle]
        {
            get
            {
                // The compiled indexer is named OnLineCircumOfUpper. GetParameter uses it for
                // "OnLineOfUpper" names, passing the bracketed number as the angle.
                Math.Point I = this.primitive.ShapeOfUpper.GetPointInCircumference(angle);

                GC.KeepAlive(this);
                return I;
            }
        }
        #endregion

        #region プライベートメソッド
        /// <summary>
        /// 基準点となる各端位置のすべての端位置の点リストを作成して返します
        /// </summary>
        private PointArray GetCylinderVariousEdgePoints()
        {
            // Builds eight points: indices 0–3 are the lower face's right, top, left and bottom
            // edges, and 4–7 the same edges of the upper face. Stretch asks the selection range
            // which of these points are inside, and GetStretchType reads the resulting flags by
            // these positions.
            PointArray temp = new PointArray();

            for (int i = 0; i < 4; i++)
            {
                Math.Point Buf = this.primitive.ShapeOfLower.get_Edge(i);
                temp.Add(Buf);
            }
            for (int i = 0; i < 4; i++)
            {
                Math.Point Buf = this.primitive.ShapeOfUpper.get_Edge(i);
                temp.Add(Buf);
            }

            GC.KeepAlive(this);
            return temp;
        }


        private Int32Collection GetStretchType(bool[] cornerFlag)
        {
            Int32Collection type = new Int32Collection();
            // With fewer than eight flags no checks run and an empty list is returned, so Stretch
            // does nothing.
            if (cornerFlag.Length >= 8)
            {
                bool q = cornerFlag[0];
                // All eight points selected yields an empty list, so Stretch records no Backup and
                // changes nothing.
                if (q && cornerFlag[1] && cornerFlag[2] && cornerFlag[3] && cornerFlag[4] && cornerFlag[5] && cornerFlag[6] && cornerFlag[7])
                {
                    return type;
                }
                // All four lower points selected adds 4, which stretches the lower straight part.
                // Otherwise, all four upper points selected adds 5, for the upper straight part.
                // At most one of the two is added.
                if (q && cornerFlag[1] && cornerFlag[2] && cornerFlag[3])
                {
                    type.Add(4);
                }
                else if (cornerFlag[4] && cornerFlag[5] && cornerFlag[6] && cornerFlag[7])
                {
                    type.Add(5);
                }
                // Unless 5 was added, the lower left point (flag 2) adds 0 and the lower right
                // point (flag 0) adds 1. With 4 present both are true, so a fully selected lower
                // face gives {4, 0, 1}.
                if (!type.Contains(5))
                {
                    if (cornerFlag[2])
                    {
                        type.Add(0);
                    }
                    if (q)
                    {
                        type.Add(1);
                    }
                }
                // Mirror of the previous block for the upper face: flag 6 adds 2 and flag 4 adds
                // 3, unless 4 was added. A fully selected upper face gives {5, 2, 3}.
                if (!type.Contains(4))
                {
                    if (cornerFlag[6])
                    {
                        type.Add(2);
                    }
                    if (cornerFlag[4])
                    {
                        type.Add(3);
                    }
                }
                // Only when no side edge produced a code are the top and bottom points used. Lower
                // top (1) adds 6, or else upper bottom (7) adds 9. Lower bottom (3) adds 7, or
                // else upper top (5) adds 8.
                if (type.Count == 0)
                {
                    if (cornerFlag[1])
                    {
                        type.Add(6);
                    }
                    else if (cornerFlag[7])
                    {
                        type.Add(9);
                    }
                    if (cornerFlag[3])
                    {
                        type.Add(7);
                    }
                    else if (cornerFlag[5])
                    {
                        type.Add(8);
                    }
                }

                // Left and right of the same face selected together cancel out, unless the whole
                // face was selected. For example, only flags 0 and 2 give {0, 1}, which is reduced
                // to an empty list.
                if (!type.Contains(4) && type.Contains(0) && type.Contains(1))
                {
                    type.Remove(0);
                    type.Remove(1);
                }
                if (!type.Contains(5) && type.Contains(2) && type.Contains(3))
                {
                    type.Remove(2);
                    type.Remove(3);
                }
                // The top and bottom of the lower face together cancel, and so do the two upper
                // codes. The mixed pairs {6, 8} (both tops) and {7, 9} (both bottoms) survive and
                // are handled later as a combined stretch.
                if (type.Contains(6) && type.Contains(7))
                {
                    type.Remove(6);
                    type.Remove(7);
                }
                if (type.Contains(8) && type.Contains(9))
                {
                    type.Remove(8);
                    type.Remove(9);
                }
            }
            GC.KeepAlive(this);
            return type;
        }


        /// <summary>
        /// 連続伸縮
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="stretchTypes"></param>
        private void CylinderVariousStretch(StretchArg arg, Int32Collection stretchTypes)
        {
            // When neither straight part is being stretched, the side stretches may change radii.
            // When 4 or 5 is present, the side stretches keep the radius and only change
            // deflection and position.
            bool planeFlag = !stretchTypes.Contains(4) && !stretchTypes.Contains(5);
            foreach (int stretchType in stretchTypes)
            {
                switch (stretchType)
                {
                    case 0:
                    case 1:
                        {
                            Math.Point vector = this.primitive.ShapeOfLower.Vector;
                            // Half of the stretch amount is used because the radius grows by this
                            // much while the center moves by the same amount. For example, a
                            // stretch of 8 makes the radius 4 larger and moves the center 4 toward
                            // the dragged side. The right edge then moves 8 and the left edge
                            // stays. The value is negated for the left edge (type 0).
                            double stretchValue = arg.GetStretchValue(vector) * 0.5;
                            if (stretchType == 0)
                            {
                                stretchValue = -stretchValue;
                            }
                            // A false result means the helper deleted the entity, so the remaining
                            // stretch codes are not applied.
                            bool kept = this.LowerVectorStretch(stretchType, vector, stretchValue, planeFlag);
                            if (!kept)
                            {
                                GC.KeepAlive(this);
                                return;
                            }
                            break;
                        }
                    case 2:
                    case 3:
                        {
                            Math.Point vector2 = this.primitive.ShapeOfUpper.Vector;
                            double stretchValue2 = arg.GetStretchValue(vector2) * 0.5;
                            if (stretchType == 2)
                            {
                                stretchValue2 = -stretchValue2;
                            }
                            bool kept2 = this.UpperVectorStretch(stretchType, vector2, stretchValue2, planeFlag);
                            if (!kept2)
                            {
                                GC.KeepAlive(this);
                                return;
                            }
                            break;
                        }
                    case 4:
                    case 5:
                        {
                            // The lower straight part uses the reversed lower normal and the upper
                            // part uses the upper normal as the stretch direction. The full
                            // stretch amount is applied here, not half.
                            Math.Point planeNormal = default(Math.Point);
                            if (stretchType == 4)
                            {
                                planeNormal = -this.primitive.ShapeOfLower.Normal;
                            }
                            else
                            {
                                planeNormal = this.primitive.ShapeOfUpper.Normal;
                            }
                            double stretchValue3 = arg.GetStretchValue(planeNormal);
                            bool kept3 = this.StraightStretch(stretchType, planeNormal, stretchValue3);
                            if (!kept3)
                            {
                                GC.KeepAlive(this);
                                return;
                            }
                            break;
                        }
                }
            }
            // Both tops ({6, 8}) or both bottoms ({7, 9}) are resized together by
            // PlaneYVectorStretch. directFlag is true for the tops. That path returns before the
            // single-face height stretch.
            if ((stretchTypes.Contains(6) && stretchTypes.Contains(8)) || (stretchTypes.Contains(7) && stretchTypes.Contains(9)))
            {
                bool directFlag = stretchTypes.Contains(6) && stretchTypes.Contains(8);
                this.PlaneYVectorStretch(arg, directFlag);
                return;
            }
            if (stretchTypes.Contains(6) || stretchTypes.Contains(7) || stretchTypes.Contains(8) || stretchTypes.Contains(9))
            {
                Math.Point point2 = default(Math.Point);
                // A lower code (6 or 7) takes the lower face's Y vector; only the upper codes 8
                // and 9 take the upper face's Y vector.
                if (!stretchTypes.Contains(6) && !stretchTypes.Contains(7))
                {
                    point2 = this.primitive.ShapeOfUpper.YVector;
                }
                else
                {
                    point2 = this.primitive.ShapeOfLower.YVector;
                }
                double heightPositionStretchValue2 = arg.GetStretchValue(point2) * 0.5;
                // The half amount is negated for the bottom codes 7 and 9, so both directions go
                // through the same helper.
                if (stretchTypes.Contains(7) || stretchTypes.Contains(9))
                {
                    heightPositionStretchValue2 = -heightPositionStretchValue2;
                }
                // If several height codes remain, the first in the order 6, 7, 8, 9 is applied.
                int heightPositionType2 = 0;
                if (stretchTypes.Contains(6))
                {
                    heightPositionType2 = 6;
                }
                else if (stretchTypes.Contains(7))
                {
                    heightPositionType2 = 7;
                }
                else if (stretchTypes.Contains(8))
                {
                    heightPositionType2 = 8;
                }
                else if (stretchTypes.Contains(9))
                {
                    heightPositionType2 = 9;
                }
                this.HeightYVectorStretch(heightPositionType2, point2, heightPositionStretchValue2);
            }
        }


        /// <summary>
        /// 下面ベクター側に伸縮する
        /// </summary>
        /// <param name="stretchType"></param>
        /// <param name="moveVector"></param>
        /// <param name="movement"></param>
        /// <param name="planeFlag"></param>
        private bool LowerVectorStretch(int stretchType, Math.Point moveVector, double movement, bool planeFlag)
        {
            // radiusOfLower starts as the plain sum of the current radius and the movement. In the
            // plane case it is used only for the delete checks and is then replaced. In the other
            // case it only drives the deflection change and the center shift.
            double radiusOfLower = this.RadiusOfLower + movement;
            if (planeFlag)
            {
                ValleLia.Primitives.CylinderVarious.TypeFlag type = this.Type;
                // For types other than Line, Straight, Reverse and the zero value, only a
                // right-side stretch (type 1) can delete. That happens when the lower radius
                // nearly equals DeflectionOfUpper + StraightOfUpper and the new radius would fall
                // below 0.01. For those four types the entity is deleted when the new radius is
                // below 0.01 and the upper radius is exactly 0.01.
                if (type != ValleLia.Primitives.CylinderVarious.TypeFlag.Line && type != 0 && type != ValleLia.Primitives.CylinderVarious.TypeFlag.Straight && type != ValleLia.Primitives.CylinderVarious.TypeFlag.Reverse)
                {
                    if (stretchType == 1)
                    {
                        double upperReach = this.DeflectionOfUpper + this.StraightOfUpper;
                        if (Calc.IsNearValue(this.RadiusOfLower, upperReach) && radiusOfLower < 0.01)
                        {
                            this.Delete();
                            return false;
                        }
                    }
                }
                else if (radiusOfLower < 0.01 && this.RadiusOfUpper == 0.01)
                {
                    // Deleting returns false so that CylinderVariousStretch stops before touching
                    // the deleted entity again.
                    this.Delete();
                    return false;
                }
                // The radius actually applied comes from Calc.GetAboveMinimumValue with the
                // current radius and the movement, not from the sum above.
                radiusOfLower = Calc.GetAboveMinimumValue(false, this.RadiusOfLower, movement);
            }
            double thetaRad = Angle.ToRadian(this.Theta);
            // Tan times Cos equals the sine of Theta wherever the cosine is non-zero; the variable
            // name reflects that.
            double sinTheta = System.Math.Tan(thetaRad) * System.Math.Cos(thetaRad);
            // The upper deflection changes by the radius change times sin(Theta). For Theta 30°
            // (sine 0.5) and radius 10 → 14 the change is 2: DeflectionOfUpper grows by 2 for a
            // right stretch and shrinks by 2 for a left one.
            double deflectionChange = (radiusOfLower - this.RadiusOfLower) * sinTheta;
            double newDeflection = this.DeflectionOfUpper;
            if (stretchType == 1)
            {
                newDeflection += deflectionChange;
            }
            else
            {
                newDeflection -= deflectionChange;
            }
            if (planeFlag)
            {
                // If the new radius would exceed StraightOfUpper plus the new deflection, the
                // radius is solved again from the current gap R − DeflectionOfUpper, and the
                // deflection is set equal to the radius.
                if (radiusOfLower > this.StraightOfUpper + newDeflection)
                {
                    if (stretchType == 1)
                    {
                        double overlap = this.RadiusOfLower - this.DeflectionOfUpper;
                        // Right side: R + (R − D)/(sin − 1). For R 10, D 12 and sine 0.5 this is
                        // 10 + (−2)/(−0.5) = 14. The left side below uses R − (R − D)/(sin + 1) =
                        // 10 + 2/1.5 ≈ 11.33.
                        double radiusGrowth = overlap / (sinTheta - 1.0);
                        radiusOfLower = this.RadiusOfLower + radiusGrowth;
                    }
                    else
                    {
                        double overlap2 = this.RadiusOfLower - this.DeflectionOfUpper;
                        double shrink = overlap2 / (sinTheta + 1.0);
                        radiusOfLower = this.RadiusOfLower - shrink;
                    }
                    newDeflection = radiusOfLower;
                }
                // The lower center shifts along the move vector by the radius change, toward the
                // stretched side. Radius 10 → 14 on the right moves the center +4, so the right
                // edge goes from c+10 to c+18 and the left edge stays at c−10.
                if (stretchType == 1)
                {
                    Math.Point point = moveVector * (this.RadiusOfLower - radiusOfLower);
                    this.primitive.ShapeOfLower.Center -= point;
                }
                else
                {
                    Math.Point point2 = moveVector * (this.RadiusOfLower - radiusOfLower);
                    this.primitive.ShapeOfLower.Center += point2;
                }
                // The deflection and radius are rounded before they are stored; both lower radii
                // get the same value.
                newDeflection = Calc.Round(newDeflection);
                radiusOfLower = Calc.Round(radiusOfLower);
                this.primitive.DeflectionOfUpper = newDeflection;
                this.primitive.ShapeOfLower.XRadius = radiusOfLower;
                this.primitive.ShapeOfLower.YRadius = radiusOfLower;
            }
            else
            {
                // With a straight part also stretching, the radius is kept. Only DeflectionOfUpper
                // and the lower center change, and the center moves by the movement amount toward
                // the stretched side.
                double centerShift = this.RadiusOfLower - radiusOfLower;
                // A deflection that would drop below the lower radius is set to that radius, which
                // keeps DeflectionOfUpper ≥ RadiusOfLower. The center shift is then limited to the
                // current gap DeflectionOfUpper − RadiusOfLower, signed by side.
                if (newDeflection < this.RadiusOfLower)
                {
                    if (stretchType == 1)
                    {
                        centerShift = this.DeflectionOfUpper - this.RadiusOfLower;
                    }
                    else
                    {
                        centerShift = -(this.DeflectionOfUpper - this.RadiusOfLower);
                    }
                    newDeflection = this.RadiusOfLower;
                }
                if (stretchType == 1)
                {
                    Math.Point point3 = moveVector * centerShift;
                    this.primitive.ShapeOfLower.Center -= point3;
                }
                else
                {
                    Math.Point point4 = moveVector * centerShift;
                    this.primitive.ShapeOfLower.Center += point4;
                }
                newDeflection = Calc.Round(newDeflection);
                this.primitive.DeflectionOfUpper = newDeflection;
            }
            return true;
        }


        /// <summary>
        /// 上面ベクター側に伸縮する
        /// </summary>
        /// <param name="stretchType"></param>
        /// <param name="moveVector"></param>
        /// <param name="movement"></param>
        /// <param name="planeFlag"></param>
        private bool UpperVectorStretch(int stretchType, Math.Point moveVector, double movement, bool planeFlag)
        {
            // Mirrors LowerVectorStretch for the upper face, with the faces swapped: type 3 is the
            // right edge, the deflection being adjusted is DeflectionOfLower, and the delete
            // checks compare against the lower radius and the lower straight part.
            double radiusOfUpper = this.RadiusOfUpper + movement;
            if (planeFlag)
            {
                ValleLia.Primitives.CylinderVarious.TypeFlag type = this.Type;
                if (type != ValleLia.Primitives.CylinderVarious.TypeFlag.Line && type != 0 && type != ValleLia.Primitives.CylinderVarious.TypeFlag.Straight && type != ValleLia.Primitives.CylinderVarious.TypeFlag.Reverse)
                {
                    if (stretchType == 3)
                    {
                        double lowerReach = this.DeflectionOfLower + this.StraightOfLower;
                        if (Calc.IsNearValue(this.RadiusOfUpper, lowerReach) && radiusOfUpper < 0.01)
                        {
                            this.Delete();
                            return false;
                        }
                    }
                }
                else if (radiusOfUpper < 0.01 && this.RadiusOfLower == 0.01)
                {
                    this.Delete();
                    return false;
                }
                radiusOfUpper = Calc.GetAboveMinimumValue(false, this.RadiusOfUpper, movement);
            }
            double thetaRad = Angle.ToRadian(this.Theta);
            double sinTheta = System.Math.Tan(thetaRad) * System.Math.Cos(thetaRad);
            double deflectionChange = (radiusOfUpper - this.RadiusOfUpper) * sinTheta;
            double newDeflection = this.DeflectionOfLower;
            if (stretchType == 3)
            {
                newDeflection += deflectionChange;
            }
            else
            {
                newDeflection -= deflectionChange;
            }
            if (planeFlag)
            {
                if (radiusOfUpper > this.StraightOfLower + newDeflection)
                {
                    if (stretchType == 3)
                    {
                        double overlap = this.RadiusOfUpper - this.DeflectionOfLower;
                        double growth = overlap / (sinTheta - 1.0);
                        radiusOfUpper = this.RadiusOfUpper + growth;
                    }
                    else
                    {
                        double overlap2 = this.RadiusOfUpper - this.DeflectionOfLower;
                        double shrink = overlap2 / (sinTheta + 1.0);
                        radiusOfUpper = this.RadiusOfUpper - shrink;
                    }
                    newDeflection = radiusOfUpper;
                }
                if (stretchType == 3)
                {
                    Math.Point point = moveVector * (this.RadiusOfUpper - radiusOfUpper);
                    this.primitive.ShapeOfLower.Center -= point;
                    // The position is still applied to the lower center. Besides the move along
                    // the upper face vector, it gets an extra shift along the lower normal of the
                    // radius difference times sin(Theta). Both terms flip sign for the left edge
                    // (type 2).
                    Math.Point point2 = this.Normal * (this.RadiusOfUpper - radiusOfUpper) * System.Math.Sin(thetaRad);
                    this.primitive.ShapeOfLower.Center += point2;
                }
                else
                {
                    Math.Point point3 = moveVector * (this.RadiusOfUpper - radiusOfUpper);
                    this.primitive.ShapeOfLower.Center += point3;
                    Math.Point point4 = this.Normal * (this.RadiusOfUpper - radiusOfUpper) * System.Math.Sin(thetaRad);
                    this.primitive.ShapeOfLower.Center -= point4;
                }
                newDeflection = Calc.Round(newDeflection);
                radiusOfUpper = Calc.Round(radiusOfUpper);
                this.primitive.DeflectionOfLower = newDeflection;
                this.primitive.XRadiusOfUpper = radiusOfUpper;
                this.primitive.YRadiusOfUpper = radiusOfUpper;
            }
            else
            {
                // As in the lower helper, the non-plane case keeps the upper radius, adjusts only
                // DeflectionOfLower, and limits it to at least RadiusOfUpper with a matching shift
                // limit.
                double centerShift = this.RadiusOfUpper - radiusOfUpper;
                if (newDeflection < this.RadiusOfUpper)
                {
                    if (stretchType == 3)
                    {
                        centerShift = this.DeflectionOfLower - this.RadiusOfUpper;
                    }
                    else
                    {
                        centerShift = -(this.DeflectionOfLower - this.RadiusOfUpper);
                    }
                    newDeflection = this.RadiusOfUpper;
                }
                Math.Point point5 = Math.Point.Empty;
                if (stretchType == 3)
                {
                    Math.Point other = moveVector * centerShift;
                    point5 -= other;
                    Math.Point other2 = this.Normal * centerShift * System.Math.Sin(thetaRad);
                    point5 += other2;
                }
                else
                {
                    Math.Point other3 = moveVector * centerShift;
                    point5 += other3;
                    Math.Point other4 = this.Normal * centerShift * System.Math.Sin(thetaRad);
                    point5 -= other4;
                }
                // The combined shift is rounded before it is added, so the lower center moves by a
                // rounded amount.
                point5.Round();
                this.primitive.ShapeOfLower.Center += point5;
                newDeflection = Calc.Round(newDeflection);
                this.primitive.DeflectionOfLower = newDeflection;
            }
            return true;
        }


        /// <summary>
        /// 直部を伸縮する
        /// </summary>
        /// <param name="stretchType"></param>
        /// <param name="moveVector"></param>
        /// <param name="movement"></param>
        private bool StraightStretch(int stretchType, Math.Point moveVector, double movement)
        {
            // For the lower part, the moveVector passed in is the reversed lower normal. The lower
            // center moves that way by the growth in StraightOfLower. For example, straight 20 →
            // 25 shifts the center 5 against the normal.
            if (stretchType == 4)
            {
                double aboveMinimumValue = Calc.GetAboveMinimumValue(true, this.StraightOfLower, movement);
                Math.Point point = moveVector * (aboveMinimumValue - this.StraightOfLower);
                point.Round();
                this.primitive.ShapeOfLower.Center += point;
                aboveMinimumValue = Calc.Round(aboveMinimumValue);
                this.primitive.StraightOfLower = aboveMinimumValue;
            }
            else
            {
                // Only the length changes for the upper part; the lower center stays put.
                double aboveMinimumValue2 = Calc.GetAboveMinimumValue(true, this.StraightOfUpper, movement);
                aboveMinimumValue2 = Calc.Round(aboveMinimumValue2);
                this.primitive.StraightOfUpper = aboveMinimumValue2;
            }
            return true;
        }


        /// <summary>
        /// 高さ位置をYVector方向に伸縮する
        /// </summary>
        /// <param name="stretchType"></param>
        /// <param name="moveVector"></param>
        /// <param name="movement"></param>
        private bool HeightYVectorStretch(int stretchType, Math.Point moveVector, double movement)
        {
            double radius;
            // Codes 8 and 9 act on the upper radius and 6 and 7 on the lower radius. Each deletes
            // the entity when its radius would go below 0.01 while the other radius is exactly
            // 0.01.
            if (stretchType != 6 && stretchType != 7)
            {
                if (this.RadiusOfUpper + movement < 0.01 && this.RadiusOfLower == 0.01)
                {
                    this.Delete();
                    return false;
                }
                radius = Calc.GetAboveMinimumValue(false, this.RadiusOfUpper, movement);
            }
            else
            {
                if (this.RadiusOfLower + movement < 0.01 && this.RadiusOfUpper == 0.01)
                {
                    this.Delete();
                    return false;
                }
                radius = Calc.GetAboveMinimumValue(false, this.RadiusOfLower, movement);
            }
            // The new radius is capped by the opposite face's deflection, keeping
            // DeflectionOfLower ≥ RadiusOfUpper and DeflectionOfUpper ≥ RadiusOfLower as
            // CheckParameters requires.
            if (stretchType != 6 && stretchType != 7)
            {
                if (radius > this.DeflectionOfLower)
                {
                    radius = this.DeflectionOfLower;
                }
            }
            else if (radius > this.DeflectionOfUpper)
            {
                radius = this.DeflectionOfUpper;
            }
            if (stretchType == 6 || stretchType == 7)
            {
                // The center shifts along YVector by the radius change, so the opposite edge
                // stays. For type 6 with radius 10 → 13 the center moves +3: the top edge moves 6,
                // which is the full stretch before halving, and the bottom edge stays at c−10.
                Math.Point point = this.YVector * (this.RadiusOfLower - radius);
                point.Round();
                if (stretchType == 6)
                {
                    this.primitive.ShapeOfLower.Center -= point;
                }
                else if (stretchType == 7)
                {
                    this.primitive.ShapeOfLower.Center += point;
                }
                radius = Calc.Round(radius);
                this.primitive.ShapeOfLower.XRadius = radius;
                this.primitive.ShapeOfLower.YRadius = radius;
            }
            else
            {
                // Upper radius change, but the shift is still applied to the lower center, along
                // the entity's YVector.
                Math.Point point2 = this.YVector * (this.RadiusOfUpper - radius);
                point2.Round();
                if (stretchType == 8)
                {
                    this.primitive.ShapeOfLower.Center -= point2;
                }
                else if (stretchType == 9)
                {
                    this.primitive.ShapeOfLower.Center += point2;
                }
                radius = Calc.Round(radius);
                this.primitive.XRadiusOfUpper = radius;
                this.primitive.YRadiusOfUpper = radius;
            }
            return true;
        }


        /// <summary>
        /// 上下面をy軸方向に伸縮する
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="direct"></param>
        private bool PlaneYVectorStretch(StretchArg arg, bool direct)
        {
            // The lower face's Y vector is reversed when both bottoms are stretched, so the same
            // code serves the top and bottom cases.
            Math.Point yvector = this.primitive.ShapeOfLower.YVector;
            if (!direct)
            {
                yvector = -yvector;
            }
            double halfStretch = arg.GetStretchValue(yvector) * 0.5;
            double newLowerRadius = this.RadiusOfLower + halfStretch;
            double newUpperRadius = this.RadiusOfUpper + halfStretch;
            // The entity is deleted only when both radii would fall below 0.01. If only one would,
            // the helper result is used for that radius instead.
            if (newLowerRadius < 0.01 && newUpperRadius < 0.01)
            {
                this.Delete();
                return false;
            }
            newLowerRadius = Calc.GetAboveMinimumValue(false, this.RadiusOfLower, halfStretch);
            newUpperRadius = Calc.GetAboveMinimumValue(false, this.RadiusOfUpper, halfStretch);
            // Each radius is capped by the opposite deflection, the same limit
            // HeightYVectorStretch applies.
            if (newLowerRadius > this.DeflectionOfUpper)
            {
                newLowerRadius = this.DeflectionOfUpper;
            }
            if (newUpperRadius > this.DeflectionOfLower)
            {
                newUpperRadius = this.DeflectionOfLower;
            }
            // The center moves by half of each radius change. A stretch of 8 gives a half of 4,
            // and both radii grow by 4 when no cap applies, so the center moves 2 + 2 = 4 along
            // the Y direction. The lower face's stretched edge moves 8 and its opposite edge
            // stays.
            Math.Point point = yvector * (newLowerRadius - this.RadiusOfLower);
            Math.Point point2 = yvector * (newUpperRadius - this.RadiusOfUpper);
            Math.Point other = point / 2.0;
            this.primitive.ShapeOfLower.Center += other;
            Math.Point other2 = point2 / 2.0;
            this.primitive.ShapeOfLower.Center += other2;
            this.primitive.ShapeOfLower.Center.Round();
            this.primitive.ShapeOfLower.XRadius = newLowerRadius;
            this.primitive.ShapeOfLower.YRadius = newLowerRadius;
            this.primitive.XRadiusOfUpper = newUpperRadius;
            this.primitive.YRadiusOfUpper = newUpperRadius;
            return true;
        }
        #endregion


        #region CommonEntityのメソッドのオーバーライド


        /// <summary>
        /// エンティティの種類を指します
        /// </summary>
        public override string EntityType
        {
            get
            {
                // A fixed type identifier string; it is the same for every instance.
                return "General.CylinderVarious.CylinderVarious";
            }
        }


        /// <summary>
        /// 下面階位置に参考下図としてﾚﾝﾀﾞﾘﾝｸﾞしているかどうかを返します
        /// </summary>
        /// <value>下面階位置に参考下図としてﾚﾝﾀﾞﾘﾝｸﾞしている場合はtrue。それ以外はfalseを返します</value>
        public override bool UsedBaseFloor
        {
            get
            {
                // Reports the base class's IsModel value.
                return base.IsModel;
            }
        }


        /// <summary>
        /// このエンティティの複製を作成します
        /// </summary>
        public override DbEntity Clone()
        {
            // A new instance already has its own primitive, and Copy fills that primitive from
            // this one rather than sharing the object.
            CylinderVarious retEntity = new CylinderVarious();
            retEntity.Copy(this);
            return retEntity;
        }


        /// <summary>
        /// 指定されたエンティティを複製して現在のエンティティに上書きします
        /// </summary>
        /// <param name="sourceEntity"></param>
        public override void Copy(DbEntity sourceEntity)
        {
            // Base data is copied first. The primitive and arrangeBaseID are copied only when the
            // source is also this entity type; for any other type, only the base data is taken.
            base.Copy(sourceEntity);
            CylinderVarious cylinderVarious = sourceEntity as CylinderVarious;
            if (cylinderVarious != null)
            {
                this.primitive.Copy(cylinderVarious.primitive);

                this.arrangeBaseID = cylinderVarious.arrangeBaseID;
            }
        }


        /// <summary>
        /// 指定されたXmlReader から要素の読み込みを行います。
        /// </summary>
        /// <param name="reader"></param>
        public override void Read(DictionaryReader reader)
        {
            // BaseFloorName is read by key into baseFloor before the base and primitive data.
            // Write stores the same key, so the value round-trips through this class.
            String BaseFloorName = null;

            reader.ReadString("BaseFloorName", ref BaseFloorName);
            this.baseFloor = BaseFloorName;

            base.Read(reader);

            // The primitive reads its own values with an empty key prefix, matching the empty
            // prefix Write passes.
            this.primitive.Read(reader, "");

            reader.ReadInt32("ArrangeBaseID", ref this.arrangeBaseID);

            GC.KeepAlive(this);
        }


        /// <summary>
        /// 指定したｵﾌﾞｼﾞｪｸﾄをｼﾘｱﾗｲｽﾞする情報を XmlWriter に書き込みます
        /// </summary>
        /// <param name="writer"></param>
        public override void Write(DictionaryWriter writer)
        {
            // Writes the same four pieces Read expects: base data, primitive with an empty prefix,
            // BaseFloorName and ArrangeBaseID.
            base.Write(writer);

            this.primitive.Write(writer, "");

            writer.WriteString("BaseFloorName", this.baseFloor);

            writer.WriteInt32("ArrangeBaseID", this.arrangeBaseID);

            GC.KeepAlive(this);
        }


        /// <summary>
        /// 指定したパラメータの値を取得する
        /// </summary>
        /// <param name="name">エンティティのパラメータ名</param>
        /// <param name="value">取得した値</param>
        /// <returns>読み込んだらtrue。パラメータ名が確定されていないならfalse</returns>
        public override bool GetParameter(String name, ref String value)
        {
            // Base-class parameters take precedence; only names the base does not handle reach the
            // entity-specific names below.
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            // Names are compared after StringConvert.GetParameterName, while the bracketed
            // argument of the on-line names is read from the original name further down.
            String vname = StringConvert.GetParameterName(name);
            if (vname == "Normal")
            {
                Math.Point normal = this.Normal;
                value = normal.ToString();
            }
            else if (vname == "Vector")
            {
                Math.Point vector = this.Vector;
                value = vector.ToString();
            }
            else if (vname == "YVector")
            {
                Math.Point yvector = this.YVector;
                value = yvector.ToString();
            }
            else if (vname == "RadiusOfLower")
            {
                // Numeric values are rounded with Calc.RoundEntity and written with the default
                // ToString.
                double d2 = Calc.RoundEntity(this.RadiusOfLower);
                value = d2.ToString();
            }
            else if (vname == "RadiusOfUpper")
            {
                double d = Calc.RoundEntity(this.RadiusOfUpper);
                value = d.ToString();
            }
            else if (vname == "Theta")
            {
                double d5 = Calc.RoundEntity(this.Theta);
                value = d5.ToString();
            }
            else if (vname == "DeflectionOfUpper")
            {
                double d6 = Calc.RoundEntity(this.DeflectionOfUpper);
                value = d6.ToString();
            }
            else if (vname == "DeflectionOfLower")
            {
                double d15 = Calc.RoundEntity(this.DeflectionOfLower);
                value = d15.ToString();
            }
            else if (vname == "OffsetOfYVector")
            {
                double d11 = Calc.RoundEntity(this.OffsetOfYVector);
                value = d11.ToString();
            }
            else if (vname == "StraightOfUpper")
            {
                double d10 = Calc.RoundEntity(this.StraightOfUpper);
                value = d10.ToString();
            }
            else if (vname == "StraightOfLower")
            {
                double d8 = Calc.RoundEntity(this.StraightOfLower);
                value = d8.ToString();
            }
            else if (vname == "VariousType")
            {
                short s = (short)this.Type;
                // The type is reported by its enum name, which is the form SetParameter parses
                // back with ToEnum.
                value = ((ValleLia.Primitives.CylinderVarious.TypeFlag)s).ToString();
            }
            else if (vname == "PenColor")
            {
                Int16 i16 = this.PenColor;
                value = i16.ToString();
            }
            else if (vname == "PenWidth")
            {
                Int16 i16 = this.PenWidth;
                value = i16.ToString();
            }
            else if (vname == "PenPattern")
            {
                Int16 i16 = this.PenPattern;
                value = i16.ToString();
            }
            else if (vname == "HatchStyleType")
            {
                Int16 i16 = this.HatchStyleType;
                value = i16.ToString();
            }
            else if (vname == "HatchPitch")
            {
                float flt = this.HatchPitch;
                value = flt.ToString();
            }
            else if (vname == "HatchWidth")
            {
                Int16 i16 = this.HatchWidth;
                value = i16.ToString();
            }
            else if (vname == "Paint")
            {
                int i = (int)this.Paint;
                value = ((PaintFlags)i).ToString();
            }
            else if (vname == "CGColor")
            {
                UInt32 c = this.CGColor;
                value = c.ToString();
            }
            else if (vname == "HideShapeOfUpper")
            {
                bool b = HideShapeOfUpper;
                value = b.ToString();
            }
            else if (vname == "HideShapeOfLower")
            {
                bool b = HideShapeOfLower;
                value = b.ToString();
            }
            else if (vname == "ArrangeBaseOfVarious")
            {
                int i = this.ArrangeBaseID;
                value = i.ToString();
            }
            else if (vname == "BasePoint")
            {
                Math.Point point = this.BasePoint;
                value = point.ToString();
            }
            else if (vname == "FocusPoint")
            {
                Math.Point point = this.FocusPoint;
                value = point.ToString();
            }
            else if (vname == "CenterPoint" && System.Math.Abs(this.Theta) >= 5.0)
            {
                // Reached only when |Theta| ≥ 5. For smaller angles the name falls through to the
                // final else and returns false, matching the CenterPoint search point, which is
                // also only created from 5 degrees up.
                Math.Point point = this.CenterPoint;
                value = point.ToString();
            }
            else if (vname == "DeflectionPoint" && System.Math.Abs(this.Theta) <= 90.0)
            {
                // Reached only when |Theta| ≤ 90, the same limit CreateSearchPoints uses for its
                // DeflectionPoint entry.
                Math.Point point = this.DeflectionPoint;
                value = point.ToString();
            }
            else if (vname == "CenterPointOfLower")
            {
                Math.Point point = this.CenterPointOfLower;
                value = point.ToString();
            }
            else if (vname == "RightPointOfLower")
            {
                Math.Point point = this.RightPointOfLower;
                value = point.ToString();
            }
            else if (vname == "TopPointOfLower")
            {
                Math.Point point = this.TopPointOfLower;
                value = point.ToString();
            }
            else if (vname == "LeftPointOfLower")
            {
                Math.Point point = this.LeftPointOfLower;
                value = point.ToString();
            }
            else if (vname == "BottomPointOfLower")
            {
                Math.Point point = this.BottomPointOfLower;
                value = point.ToString();
            }
            else if (vname == "CenterPointOfUpper")
            {
                Math.Point point = this.CenterPointOfUpper;
                value = point.ToString();
            }
            else if (vname == "RightPointOfUpper")
            {
                Math.Point point = this.RightPointOfUpper;
                value = point.ToString();
            }
            else if (vname == "TopPointOfUpper")
            {
                Math.Point point = this.TopPointOfUpper;
                value = point.ToString();
            }
            else if (vname == "LeftPointOfUpper")
            {
                Math.Point point = this.LeftPointOfUpper;
                value = point.ToString();
            }
            else if (vname == "BottomPointOfUpper")
            {
                Math.Point point = this.BottomPointOfUpper;
                value = point.ToString();
            }
            else if (vname == "CenterPointOfPassLower")
            {
                Math.Point point = this.CenterPointOfPassLower;
                value = point.ToString();
            }
            else if (vname == "RightPointOfPassLower")
            {
                Math.Point point = this.RightPointOfPassLower;
                value = point.ToString();
            }
            else if (vname == "TopPointOfPassLower")
            {
                Math.Point point = this.TopPointOfPassLower;
                value = point.ToString();
            }
            else if (vname == "LeftPointOfPassLower")
            {
                Math.Point point = this.LeftPointOfPassLower;
                value = point.ToString();
            }
            else if (vname == "BottomPointOfPassLower")
            {
                Math.Point point = this.BottomPointOfPassLower;
                value = point.ToString();
            }
            else if (vname == "CenterPointOfPassUpper")
            {
                Math.Point point = this.CenterPointOfPassUpper;
                value = point.ToString();
            }
            else if (vname == "RightPointOfPassUpper")
            {
                Math.Point point = this.RightPointOfPassUpper;
                value = point.ToString();
            }
            else if (vname == "TopPointOfPassUpper")
            {
                Math.Point point = this.TopPointOfPassUpper;
                value = point.ToString();
            }
            else if (vname == "LeftPointOfPassUpper")
            {
                Math.Point point = this.LeftPointOfPassUpper;
                value = point.ToString();
            }
            else if (vname == "BottomPointOfPassUpper")
            {
                Math.Point point = this.BottomPointOfPassUpper;
                value = point.ToString();
            }
            else
            {
                // For names not matched above, the first bracketed number in the name is read as
                // an angle for the on-line point names. For example, an "OnLineOfUpper" name with
                // 45 in brackets returns the upper circumference point at 45.
                double count = Math.StringConvert.GetParameterBracketToDouble(name, 0);
                if (vname == "OnLineOfUpper")
                {
                    Math.Point point = this[count];
                    value = point.ToString();
                }
                else if (vname == "OnLineOfLower")
                {
                    Math.Point point = this.OnLineCircumOfLower(count);
                    value = point.ToString();
                }
                else
                {
                    // Unknown names leave value untouched and return false, so callers such as
                    // MeasureMove can stop.
                    GC.KeepAlive(this);
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// 指定した値をパラメータに設定する。
        /// </summary>
        /// <param name="name">名前 : 大文字小文字を区別しない</param>
        /// <param name="value">値 : 文字列表現(String.ToString()で得られるもの)</param>
        /// <returns>パラメータを処理できたならtrue。名前が確定されないならfalse</returns>
        public override bool SetParameter(String name, String value)
        {
            // Base parameters are tried first. The names below are compared as given, without the
            // normalization GetParameter applies.
            if (base.SetParameter(name, value))
            {
                return true;
            }
            // Each value goes through the matching property setter, so rounding, the early return
            // on equal values, Backup and BasePoint re-anchoring all apply here too.
            if (name == "RadiusOfLower")
            {
                this.RadiusOfLower = Math.StringConvert.ToDouble(value);
            }
            else if (name == "RadiusOfUpper")
            {
                this.RadiusOfUpper = Math.StringConvert.ToDouble(value);
            }
            else if (name == "Theta")
            {
                this.Theta = Math.StringConvert.ToDouble(value);
            }
            else if (name == "OffsetOfYVector")
            {
                this.OffsetOfYVector = Math.StringConvert.ToDouble(value);
            }
            else if (name == "StraightOfUpper")
            {
                this.StraightOfUpper = Math.StringConvert.ToDouble(value);
            }
            else if (name == "StraightOfLower")
            {
                this.StraightOfLower = Math.StringConvert.ToDouble(value);
            }
            else if (name == "DeflectionOfUpper")
            {
                this.DeflectionOfUpper = Math.StringConvert.ToDouble(value);
            }
            else if (name == "DeflectionOfLower")
            {
                this.DeflectionOfLower = Math.StringConvert.ToDouble(value);
            }
            else if (name == "VariousType")
            {
                // Expects an enum name of the primitive's type flag, such as the form GetParameter
                // produces.
                this.Type = Math.StringConvert.ToEnum<ValleLia.Primitives.CylinderVarious.TypeFlag>(value);
            }
            else if (name == "PenColor")
            {
                this.PenColor = Math.StringConvert.ToInt16(value);
            }
            else if (name == "PenWidth")
            {
                this.PenWidth = Math.StringConvert.ToInt16(value);
            }
            else if (name == "PenPattern")
            {
                this.PenPattern = Math.StringConvert.ToInt16(value);
            }
            else if (name == "HatchStyleType")
            {
                this.HatchStyleType = Math.StringConvert.ToInt16(value);
            }
            else if (name == "HatchPitch")
            {
                this.HatchPitch = Math.StringConvert.ToSingle(value);
            }
            else if (name == "HatchWidth")
            {
                this.HatchWidth = Math.StringConvert.ToInt16(value);
            }
            else if (name == "Paint")
            {
                this.Paint = Math.StringConvert.ToEnum<PaintFlags>(value);
            }
            else if (name == "CGColor")
            {
                this.CGColor = Math.StringConvert.ToUInt32(value);
            }
            else if (name == "HideShapeOfUpper")
            {
                this.HideShapeOfUpper = Math.StringConvert.ToBoolean(value);
            }
            else if (name == "HideShapeOfLower")
            {
                this.HideShapeOfLower = Math.StringConvert.ToBoolean(value);
            }
            else if (name == "ArrangeBaseOfVarious")
            {
                this.ArrangeBaseID = Math.StringConvert.ToInt32(value);
            }
            else if (name == "BasePoint")
            {
                // Point values are parsed with Math.Point.Parse, the counterpart of the ToString
                // form GetParameter produces.
                Math.Point newValue = Math.Point.Parse(value);
                this.BasePoint = newValue;
            }
            else if (name == "CenterPoint" && System.Math.Abs(this.Theta) >= 5.0)
            {
                // Same Theta limits as GetParameter, so CenterPoint can be set only from 5 degrees
                // of tilt and DeflectionPoint only up to 90 degrees.
                Math.Point newValue = Math.Point.Parse(value);
                this.CenterPoint = newValue;
            }
            else if (name == "DeflectionPoint" && System.Math.Abs(this.Theta) <= 90.0)
            {
                Math.Point newValue = Math.Point.Parse(value);
                this.DeflectionPoint = newValue;
            }
            else if (name == "CenterPointOfLower")
            {
                Math.Point newValue = Math.Point.Parse(value);
                this.CenterPointOfLower = newValue;
            }
            else if (name == "CenterPointOfUpper")
            {
                Math.Point newValue = Math.Point.Parse(value);
                this.CenterPointOfUpper = newValue;
            }
            else if (name == "FocusPoint")
            {
                Math.Point newValue = Math.Point.Parse(value);
                this.FocusPoint = newValue;
            }
            else if (name == "Normal")
            {
                Math.Point newValue = Math.Point.Parse(value);
                this.Normal = newValue;
            }
            else if (name == "Vector")
            {
                Math.Point newValue = Math.Point.Parse(value);
                this.Vector = newValue;
            }
            else
            {
                // Unhandled names, including the edge and pass points that GetParameter can read,
                // return false and change nothing.
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }


        /// <summary>
        /// パラメータの整合性をチェックして、整合性がないならパラメータを訂正してfalseを返します
        /// </summary>
        /// <param name="errs">チェック内容を格納するコレクションクラス(省略可能)</param>
        public override bool CheckParameters(StringCollection errs)
        {
            // Every rule is checked even after one fails, so errs collects all messages. errs may
            // be null, in which case only the result is returned.
            bool f = true;

            if (this.RadiusOfLower < 0.01)
            {
                f = false;
                if (errs != null)
                {
                    errs.Add("下面の直径、もしくは下面の半径に0以下の数値は指定できません");
                }
            }

            if (this.RadiusOfUpper < 0.01)
            {
                f = false;
                if (errs != null)
                {
                    errs.Add("上面の直径、もしくは上面の半径に0以下の数値は指定できません");
                }
            }

            // When both deflections are below 0.01, this combined message is added along with each
            // individual deflection message below.
            if (this.DeflectionOfLower < 0.01 && this.DeflectionOfUpper < 0.01)
            {
                f = false;
                if (errs != null)
                {
                    errs.Add("上面の偏差と下面の偏差の両方に0以下の数値は指定できません");
                }
            }

            if (this.DeflectionOfLower < 0.01)
            {
                f = false;
                if (errs != null)
                {
                    errs.Add("下面の偏差に0以下の数値は指定できません");
                }
            }

            if (this.DeflectionOfUpper < 0.01)
            {
                f = false;
                if (errs != null)
                {
                    errs.Add("上面の偏差に0以下の数値は指定できません");
                }
            }

            // These two rules are the ones the stretch and modify helpers keep by capping radii or
            // raising deflections: DeflectionOfLower ≥ RadiusOfUpper and DeflectionOfUpper ≥
            // RadiusOfLower.
            if (this.DeflectionOfLower < this.RadiusOfUpper)
            {
                f = false;
                if (errs != null)
                {
                    errs.Add("上面の半径と下面の偏差の関係は、下面の偏差が上面の半径以上である必要があります");
                }
            }

            if (this.DeflectionOfUpper < this.RadiusOfLower)
            {
                f = false;
                if (errs != null)
                {
                    errs.Add("下面の半径と上面の偏差の関係は、上面の偏差が下面の半径以上である必要があります");
                }
            }

            // The allowed tilt is −135 to 135 inclusive, the same range ModifyAngle clamps to.
            if (this.Theta < -135)
            {
                f = false;
                if (errs != null)
                {
                    errs.Add("傾き角度に-135未満の数値は指定できません");
                }
            }

            if (this.Theta > 135)
            {
                f = false;
                if (errs != null)
                {
                    errs.Add("傾き角度に135より大きい数値は指定できません");
                }
            }

            // Straight lengths may be 0; only negative values fail.
            if (this.StraightOfLower < 0)
            {
                f = false;
                if (errs != null)
                {
                    errs.Add("下部側の直部長さに0未満の数値は指定できません");
                }
            }

            if (this.StraightOfUpper < 0)
            {
                f = false;
                if (errs != null)
                {
                    errs.Add("上部側の直部長さに0未満の数値は指定できません");
                }
            }

            // 異形の発見用に常にパスする
            if (Application.Debug && Application.get_Debug("CheckParametersPass"))
            {
                // With the debug switch on, a failing entity is reported through the debug
                // message, its pen color is set to 1, and the check is reported as passed.
                if (!f)
                {
                    Application.Message.Debug("CheckParametersPass", "CheckParametersErr:CylinderVarious");

                    this.PenColor = 1;
                    f = true;
                }
            }

            return f;
        }


        /// <summary>
        /// パラメータ連携で使用するパラメータの名前の一覧を返す
        /// </summary>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // This list includes the computed points that GetParameter and SetParameter handle,
            // such as the face centers and the focus point. It omits BasePoint, Normal and Vector,
            // which the property list below includes.
            StringCollection names = base.GetParameterNamesOfParameterLink();

            // Design
            names.Add("Design.PenColor");
            names.Add("Design.PenWidth");
            names.Add("Design.PenPattern");
            names.Add("Design.HatchStyleType");
            names.Add("Design.HatchPitch");
            names.Add("Design.HatchWidth");
            names.Add("Design.Paint");
            names.Add("Design.CGColor");

            // Shape
            names.Add("Shape.RadiusOfLower");
            names.Add("Shape.RadiusOfUpper");
            names.Add("Shape.Theta");
            names.Add("Shape.DeflectionOfUpper");
            names.Add("Shape.DeflectionOfLower");
            names.Add("Shape.StraightOfUpper");
            names.Add("Shape.StraightOfLower");
            names.Add("Shape.VariousType");
            names.Add("Shape.OffsetOfYVector");

            // Display
            names.Add("Display.HideShapeOfUpper");
            names.Add("Display.HideShapeOfLower");

            // Geometry
            names.Add("Geometry.ArrangeBaseOfVarious");
            names.Add("Geometry.CenterPointOfLower");
            names.Add("Geometry.CenterPointOfUpper");
            names.Add("Geometry.CenterPoint");
            names.Add("Geometry.DeflectionPoint");
            names.Add("Geometry.FocusPoint");

            GC.KeepAlive(this);
            return names;
        }


        /// <summary>
        /// プロパティウィンドウに表示するプロパティのリストを返す
        /// </summary>
        /// <returns>ｺﾚｸｼｮﾝ</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            StringCollection names = base.GetPropertyIDs(arg);

            // Design
            names.Add("Design.PenColor");
            names.Add("Design.PenWidth");
            names.Add("Design.PenPattern");
            names.Add("Design.HatchStyleType");
            names.Add("Design.HatchPitch");
            names.Add("Design.HatchWidth");
            names.Add("Design.Paint");
            names.Add("Design.CGColor");

            // Shape
            names.Add("Shape.RadiusOfLower");
            names.Add("Shape.RadiusOfUpper");
            names.Add("Shape.Theta");
            names.Add("Shape.DeflectionOfUpper");
            names.Add("Shape.DeflectionOfLower");
            names.Add("Shape.StraightOfUpper");
            names.Add("Shape.StraightOfLower");
            names.Add("Shape.VariousType");
            names.Add("Shape.OffsetOfYVector");

            // Display
            names.Add("Display.HideShapeOfUpper");
            names.Add("Display.HideShapeOfLower");

            // Geometry
            names.Add("Geometry.ArrangeBaseOfVarious");
            // The property window gets BasePoint, Normal and Vector instead of the computed
            // points; GetPropertyState marks Normal and Vector read-only.
            names.Add("Geometry.BasePoint");
            names.Add("Geometry.Normal");
            names.Add("Geometry.Vector");

            GC.KeepAlive(this);
            return names;
        }


        /// <summary>
        /// プロパティウィンドウで使用するプロパティの状態を返す。
        /// </summary>
        /// <param name="propertyID">プロパティウィンドウでのプロパティ名</param>
        /// <returns>入力可能を指し示す文字列</returns>
        public override PropertyState GetPropertyState(String propertyID)
        {
            // Only IDs the base class leaves as None are decided here; anything else keeps the
            // base state.
            PropertyState state = base.GetPropertyState(propertyID);
            if (state == PropertyState.None)
            {
                if (propertyID == "Design.PenColor")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.PenWidth")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.PenPattern")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchStyleType")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchPitch")
                {
                    PropertyState n = PropertyState.None;
                    // Pitch and width can be edited only for a hatch type above 0; otherwise they
                    // are shown read-only.
                    if (this.HatchStyleType <= 0)
                    {
                        n = PropertyState.ReadOnly;
                    }
                    else
                    {
                        n = PropertyState.Normal;
                    }
                    state = n;
                }
                else if (propertyID == "Design.HatchWidth")
                {
                    PropertyState n = PropertyState.None;
                    if (this.HatchStyleType <= 0)
                    {
                        n = PropertyState.ReadOnly;
                    }
                    else
                    {
                        n = PropertyState.Normal;
                    }
                    state = n;
                }
                else if (propertyID == "Design.Paint")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.CGColor")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.RadiusOfLower")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.RadiusOfUpper")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.Theta")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.DeflectionOfUpper")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.DeflectionOfLower")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.StraightOfUpper")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.StraightOfLower")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.VariousType")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.OffsetOfYVector")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Display.HideShapeOfUpper")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Display.HideShapeOfLower")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Geometry.ArrangeBaseOfVarious")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Geometry.BasePoint")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Geometry.Normal")
                {
                    // Direction vectors are shown but not editable in the property window, even
                    // though SetParameter accepts them.
                    state = PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.Vector")
                {
                    state = PropertyState.ReadOnly;
                }
            }

            GC.KeepAlive(this);
            return state;
        }


        /// <summary>
        /// 画面表示の描画登録を行います
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <remarks>写像部は変換対象のエンティティの座標系で作成し、スクリーン座標系、もしくはUI座標系に変換します。</remarks>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            ValleLia.Primitives.Primitive subject;

            // A null basic draw entity ends drawing for this entity before the primitive is
            // touched.
            DrawEntity retDrawEntity = this.CreateBasicDrawEntity(drawingSurface);
            if (retDrawEntity == null)
            {
                return null;
            }

            subject = this.primitive;

            bool changedPaint = false;
            // In drawings comparison, an unpainted primitive is drawn as lines. A clone is changed
            // so that the stored primitive keeps Paint None.
            if (this.DrawingsComparison && (subject.Paint == PaintFlags.None))
            {
                changedPaint = true;
                subject = subject.Clone();
                subject.Paint = PaintFlags.Line;
            }

            // Check mode recolors the pen on a clone as well. The earlier clone is reused if one
            // was already made, so the stored primitive is never recolored.
            if (this.CheckMode)
            {
                if (!changedPaint)
                {
                    subject = subject.Clone();
                }

                System.Drawing.Color checkModeColor = base.GetDisplayCheckColor();
                subject.SetPenColor(checkModeColor);
            }

            subject.AddDrawItemsToDrawEntity(retDrawEntity, drawingSurface);

            // 検索点の登録

            Math.Point position = this.CenterPoint;
            // The search position is the CenterPoint. On a surface it is transformed by the matrix
            // and then by the scale, in that order, before conversion to PointF.
            if (drawingSurface != null)
            {
                // マトリクスに変換
                position *= drawingSurface.TransformMatrix;
                position *= drawingSurface.TransformScale;
            }
            System.Drawing.PointF searchPosition = (System.Drawing.PointF)position;
            retDrawEntity.AddSearchRange(searchPosition);

            GC.KeepAlive(this);
            return retDrawEntity;
        }


        /// <summary>
        /// 検索点リストを作成します
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <remarks>写像部は変換対象のエンティティの座標系で作成し、スクリーン座標系、もしくはUI座標系に変換します。</remarks>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // Each named point here is also a name GetParameter resolves, which lets MeasureMove
            // look up measure points by these names.
            SearchPoints retSearchPoints = new SearchPoints();

            Math.Point CenterPointOfLower = this.CenterPointOfLower;
            retSearchPoints.AddPoint("CenterPointOfLower", CenterPointOfLower, drawingSurface);

            Math.Point RightPointOfLower = this.RightPointOfLower;
            retSearchPoints.AddPoint("RightPointOfLower", RightPointOfLower, drawingSurface);

            Math.Point LeftPointOfLower = this.LeftPointOfLower;
            retSearchPoints.AddPoint("LeftPointOfLower", LeftPointOfLower, drawingSurface);

            Math.Point TopPointOfLower = this.TopPointOfLower;
            retSearchPoints.AddPoint("TopPointOfLower", TopPointOfLower, drawingSurface);

            Math.Point BottomPointOfLower = this.BottomPointOfLower;
            retSearchPoints.AddPoint("BottomPointOfLower", BottomPointOfLower, drawingSurface);

            Math.Point CenterPointOfUpper = this.CenterPointOfUpper;
            retSearchPoints.AddPoint("CenterPointOfUpper", CenterPointOfUpper, drawingSurface);

            Math.Point RightPointOfUpper = this.RightPointOfUpper;
            retSearchPoints.AddPoint("RightPointOfUpper", RightPointOfUpper, drawingSurface);

            Math.Point LeftPointOfUpper = this.LeftPointOfUpper;
            retSearchPoints.AddPoint("LeftPointOfUpper", LeftPointOfUpper, drawingSurface);

            Math.Point TopPointOfUpper = this.TopPointOfUpper;
            retSearchPoints.AddPoint("TopPointOfUpper", TopPointOfUpper, drawingSurface);

            Math.Point BottomPointOfUpper = this.BottomPointOfUpper;
            retSearchPoints.AddPoint("BottomPointOfUpper", BottomPointOfUpper, drawingSurface);

            Math.Point CenterPointOfPassLower = this.CenterPointOfPassLower;
            retSearchPoints.AddPoint("CenterPointOfPassLower", CenterPointOfPassLower, drawingSurface);

            Math.Point RightPointOfPassLower = this.RightPointOfPassLower;
            retSearchPoints.AddPoint("RightPointOfPassLower", RightPointOfPassLower, drawingSurface);

            Math.Point LeftPointOfPassLower = this.LeftPointOfPassLower;
            retSearchPoints.AddPoint("LeftPointOfPassLower", LeftPointOfPassLower, drawingSurface);

            Math.Point TopPointOfPassLower = this.TopPointOfPassLower;
            retSearchPoints.AddPoint("TopPointOfPassLower", TopPointOfPassLower, drawingSurface);

            Math.Point BottomPointOfPassLower = this.BottomPointOfPassLower;
            retSearchPoints.AddPoint("BottomPointOfPassLower", BottomPointOfPassLower, drawingSurface);

            Math.Point CenterPointOfPassUpper = this.CenterPointOfPassUpper;
            retSearchPoints.AddPoint("CenterPointOfPassUpper", CenterPointOfPassUpper, drawingSurface);

            Math.Point RightPointOfPassUpper = this.RightPointOfPassUpper;
            retSearchPoints.AddPoint("RightPointOfPassUpper", RightPointOfPassUpper, drawingSurface);

            Math.Point LeftPointOfPassUpper = this.LeftPointOfPassUpper;
            retSearchPoints.AddPoint("LeftPointOfPassUpper", LeftPointOfPassUpper, drawingSurface);

            Math.Point TopPointOfPassUpper = this.TopPointOfPassUpper;
            retSearchPoints.AddPoint("TopPointOfPassUpper", TopPointOfPassUpper, drawingSurface);

            Math.Point BottomPointOfPassUpper = this.BottomPointOfPassUpper;
            retSearchPoints.AddPoint("BottomPointOfPassUpper", BottomPointOfPassUpper, drawingSurface);

            // CenterPoint and DeflectionPoint are registered under the same Theta limits that
            // GetParameter and SetParameter use for them.
            if (System.Math.Abs(this.Theta) >= 5.0)
            {
                Math.Point I = this.CenterPoint;
                retSearchPoints.AddPoint("CenterPoint", I, drawingSurface);
            }
            if (System.Math.Abs(this.Theta) <= 90.0)
            {
                Math.Point deflectionPoint = this.DeflectionPoint;
                retSearchPoints.AddPoint("DeflectionPoint", deflectionPoint, drawingSurface);
            }

            ValleLia.Math.Ellipse temp1 = this.primitive.ShapeOfUpper;
            // The circumference entries use the names that GetParameter reads with a bracketed
            // angle.
            retSearchPoints.AddOnLine("OnLineOfUpper", temp1, drawingSurface);

            retSearchPoints.AddOnLine("OnLineOfLower", this.primitive.ShapeOfLower, drawingSurface);

            GC.KeepAlive(this);
            return retSearchPoints;
        }


        /// <summary>
        /// 操作点リストを作成します
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <remarks>写像部は変換対象のエンティティの座標系で作成し、スクリーン座標系、もしくはUI座標系に変換します。</remarks>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            // Tracker names match the names the modify handlers test: radius trackers go to
            // ModifyRadiusOfCircle, center trackers to ModifyOnAxis, "Deflection" to
            // ModifyOnPlane, and "CenterPointOfPassUpper" to ModifyAngle.
            Trackers retTrackers = new Trackers();

            // 下部側の半径の移動操作点の追加
            {
                Tracker temp;
                string name = "TopPointOfLower";
                Math.Point BasePoint = this.TopPointOfLower;
                Math.Point CenterPoint = this.CenterPointOfLower;
                Math.Point normal = this.Normal;
                Math.Point movePoint = this.YVector;
                // Lower radius trackers use the entity's Normal, Vector and YVector, which are the
                // lower face's axes; the move direction points outward from the center through the
                // tracked edge.
                temp = this.CreateModifyRadiusOfCircleTracker(drawingSurface, name, BasePoint, CenterPoint, normal, movePoint, this.RadiusOfLower, true, false);
                retTrackers.Add(temp);
            }
            {
                Tracker temp;
                string name = "BottomPointOfLower";
                Math.Point BasePoint = this.BottomPointOfLower;
                Math.Point CenterPoint = this.CenterPointOfLower;
                Math.Point normal = this.Normal;
                Math.Point movePoint = this.YVector * -1.0;
                temp = this.CreateModifyRadiusOfCircleTracker(drawingSurface, name, BasePoint, CenterPoint, normal, movePoint, this.RadiusOfLower, true, false);
                retTrackers.Add(temp);
            }
            {
                Tracker temp;
                string name = "LeftPointOfLower";
                Math.Point BasePoint = this.LeftPointOfLower;
                Math.Point CenterPoint = this.CenterPointOfLower;
                Math.Point normal = this.Normal;
                Math.Point movePoint = this.Vector * -1.0;
                temp = this.CreateModifyRadiusOfCircleTracker(drawingSurface, name, BasePoint, CenterPoint, normal, movePoint, this.RadiusOfLower, true, false);
                retTrackers.Add(temp);
            }
            {
                Tracker temp;
                string name = "RightPointOfLower";
                Math.Point BasePoint = this.RightPointOfLower;
                Math.Point CenterPoint = this.CenterPointOfLower;
                Math.Point normal = this.Normal;
                Math.Point vector = this.Vector;
                temp = this.CreateModifyRadiusOfCircleTracker(drawingSurface, name, BasePoint, CenterPoint, normal, vector, this.RadiusOfLower, true, false);
                retTrackers.Add(temp);
            }

            // 上部側の半径の移動操作点の追加
            {
                Tracker temp;
                string name = "TopPointOfUpper";
                Math.Point BasePoint = this.TopPointOfUpper;
                Math.Point CenterPoint = this.CenterPointOfUpper;
                // Upper radius trackers take the normal and directions from the upper ellipse
                // itself, not from the entity's lower-face axes.
                ValleLia.Math.Ellipse temp2 = this.primitive.ShapeOfUpper;
                Math.Point normal = temp2.Normal;
                ValleLia.Math.Ellipse temp3 = this.primitive.ShapeOfUpper;
                Math.Point yvector = temp3.YVector;
                temp = this.CreateModifyRadiusOfCircleTracker(drawingSurface, name, BasePoint, CenterPoint, normal, yvector, this.RadiusOfUpper, true, false);
                retTrackers.Add(temp);
            }
            {
                Tracker temp;
                string name = "BottomPointOfUpper";
                Math.Point BasePoint = this.BottomPointOfUpper;
                Math.Point CenterPoint = this.CenterPointOfUpper;
                ValleLia.Math.Ellipse temp2 = this.primitive.ShapeOfUpper;
                Math.Point normal = temp2.Normal;
                ValleLia.Math.Ellipse temp3 = this.primitive.ShapeOfUpper;
                Math.Point movePoint = temp3.YVector * -1.0;
                temp = this.CreateModifyRadiusOfCircleTracker(drawingSurface, name, BasePoint, CenterPoint, normal, movePoint, this.RadiusOfUpper, true, false);
                retTrackers.Add(temp);
            }
            {
                Tracker temp;
                string name = "LeftPointOfUpper";
                Math.Point BasePoint = this.LeftPointOfUpper;
                Math.Point CenterPoint = this.CenterPointOfUpper;
                ValleLia.Math.Ellipse temp2 = this.primitive.ShapeOfUpper;
                Math.Point normal = temp2.Normal;
                ValleLia.Math.Ellipse temp3 = this.primitive.ShapeOfUpper;
                Math.Point movePoint = temp3.Vector * -1.0;
                temp = this.CreateModifyRadiusOfCircleTracker(drawingSurface, name, BasePoint, CenterPoint, normal, movePoint, this.RadiusOfUpper, true, false);
                retTrackers.Add(temp);
            }
            {
                Tracker temp;
                string name = "RightPointOfUpper";
                Math.Point BasePoint = this.RightPointOfUpper;
                Math.Point CenterPoint = this.CenterPointOfUpper;
                ValleLia.Math.Ellipse temp2 = this.primitive.ShapeOfUpper;
                Math.Point normal = temp2.Normal;
                ValleLia.Math.Ellipse temp3 = this.primitive.ShapeOfUpper;
                Math.Point vector = temp3.Vector;
                temp = this.CreateModifyRadiusOfCircleTracker(drawingSurface, name, BasePoint, CenterPoint, normal, vector, this.RadiusOfUpper, true, false);
                retTrackers.Add(temp);
            }

            // 円中心点の移動操作点の追加
            {
                Tracker temp;
                string name = "CenterPointOfUpper";
                Math.Point BasePoint = this.CenterPointOfUpper;
                Math.Point CenterPoint = this.CenterPointOfUpper;
                ValleLia.Math.Ellipse temp2 = this.primitive.ShapeOfUpper;
                Math.Point normal = temp2.Normal;
                // The upper center tracker moves along the upper normal and ModifyOnAxis turns its
                // value into a new StraightOfUpper.
                temp = this.CreateModifyOnAxisTracker(drawingSurface, name, BasePoint, CenterPoint, normal);
                retTrackers.Add(temp);
            }
            {
                Tracker temp;
                string name = "CenterPointOfLower";
                Math.Point BasePoint = this.CenterPointOfLower;
                Math.Point CenterPoint = this.CenterPointOfLower;
                // The lower center tracker moves along the reversed normal, the direction in which
                // ModifyOnAxis shifts the lower center as StraightOfLower grows.
                Math.Point normal = this.Normal * -1.0;
                temp = this.CreateModifyOnAxisTracker(drawingSurface, name, BasePoint, CenterPoint, normal);
                retTrackers.Add(temp);
            }

            // 偏差点の移動操作点の追加
            {
                Tracker temp;
                string name = "Deflection";
                Math.Point BasePoint = this.DeflectionPoint;
                Math.Point CenterPoint = this.DeflectionPoint;
                // The deflection tracker moves in a plane through the deflection point whose
                // normal is the reversed YVector; ModifyOnPlane reads its X and Y values.
                Math.Point normal = -this.YVector;
                Math.Point movePoint = this.Vector;
                temp = this.CreateModifyOnPlaneTracker(drawingSurface, name, BasePoint, CenterPoint, normal, movePoint);
                retTrackers.Add(temp);
            }

            // 傾き角度の操作点の追加
            {
                Tracker temp;
                string name = "CenterPointOfPassUpper";
                Math.Circle temp2 = this.primitive.ShapeOfTheta;
                // The angle tracker is built from the primitive's Theta circle, using its edge 4
                // as the grip position and a start angle of 0.
                Math.Point BasePoint = temp2.get_Edge(4);
                Math.Circle temp3 = this.primitive.ShapeOfTheta;
                Math.Point CenterPoint = temp3.Center;
                Math.Circle temp4 = this.primitive.ShapeOfTheta;
                Math.Point normal = temp4.Normal;
                Math.Circle temp5 = this.primitive.ShapeOfTheta;
                Math.Point vector = temp5.Vector;
                temp = this.CreateModifyAngleTracker(drawingSurface, name, BasePoint, CenterPoint, normal, vector, 0.0);
                if (temp != null)
                {
                    // The mode is set only when a tracker was created, while the result is added
                    // to the list either way.
                    temp.Mode = TrackerMode.On;
                }
                retTrackers.Add(temp);
            }

            // 回転操作点の追加
            {
                Math.Point basePoint = this.Vector;
                Math.Point normal = this.Normal;
                Math.Point center = this.BasePoint;
                // Rotation and move trackers are both placed at BasePoint, so they follow the
                // ArrangeBaseID choice.
                Tracker temp = this.CreateRotateTracker(drawingSurface, center, this.GetRotateTrackerAngle(normal, basePoint, null));
                retTrackers.Add(temp);
            }

            // 移動操作点の追加
            {
                Math.Point position = this.BasePoint;
                // The move tracker sits at BasePoint, the same point the rotate tracker uses.
                Tracker temp = this.CreateMoveTracker(drawingSurface, position);
                retTrackers.Add(temp);
            }

            GC.KeepAlive(this);
            return retTrackers;
        }


        /// <summary>
        /// 作画の登録を行います
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <remarks>写像部は変換対象のエンティティの座標系で作成し、スクリーン座標系、もしくはUI座標系に変換します。</remarks>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            HiddenEntity retMemoryDrawing = this.CreateBasicHiddenEntity(drawingSurface, gap);
            if (retMemoryDrawing == null)
            {
                return null;
            }

            // Hidden-line items come straight from the stored primitive; no check-mode recoloring
            // is applied on this path.
            this.primitive.AddHiddenItemsToHiddenEntity(retMemoryDrawing, drawingSurface);

            GC.KeepAlive(this);
            return retMemoryDrawing;
        }


        /// <summary>
        /// 陰影の登録を行います
        /// </summary>
        /// <param name="shadingDocument">陰影ドキュメントオブジェクト</param>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            ShadingEntity retShadingEntity = this.CreateBasicShadingEntity(shadingDocument);
            if (retShadingEntity == null)
            {
                return null;
            }

            if (this.CheckMode)
            {
                // In check mode the shading color is set on a clone, so the stored primitive's CG
                // color is left as it was.
                Primitive temp = this.primitive.Clone();

                System.Drawing.Color checkModeColor = base.GetDisplayCheckColor();
                temp.SetCGColor(checkModeColor);

                temp.AddShadingItemsToShadingEntity(retShadingEntity, shadingDocument.Settings);
            }
            else
            {
                this.primitive.AddShadingItemsToShadingEntity(retShadingEntity, shadingDocument.Settings);
            }

            GC.KeepAlive(this);
            return retShadingEntity;
        }


        /// <summary>
        /// ワールド座標系のバウンディングボックスを返す
        /// </summary>
        public override Box GetBoundingBox()
        {
            // The box is taken from the primitive as is.
            Box temp = this.primitive.GetBoundingBox();

            GC.KeepAlive(this);
            return temp;
        }


        /// <summary>
        /// 指定したビューポートクリッピング領域と衝突を検出する
        /// </summary>
        /// <param name="clipBox">領域</param>
        /// <returns>衝突したらtrue</returns>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            bool jud;

            Math.Point basePoint = this.BasePoint;
            // Only BasePoint is tested against the clip box, not the solid's extent.
            jud = clipBox.Intersects(basePoint);

            GC.KeepAlive(this);
            return jud;
        }


        /// <summary>
        /// エンティティの形状と非常に近いかどうかを判定する
        /// </summary>
        public override bool IsNearShape(Entity entity)
        {
            CylinderVarious o = entity as CylinderVarious;
            if (o == null)
            {
                return false;
            }

            ValleLia.Primitives.CylinderVarious myPrimitive = this.primitive;
            ValleLia.Primitives.CylinderVarious taPrimitive = o.primitive;

            // An external entity is compared at its placed position: a clone is moved by
            // ExternalBasePoint, so neither stored primitive moves.
            if (this.IsExternal)
            {
                myPrimitive = (ValleLia.Primitives.CylinderVarious)myPrimitive.Clone();

                Math.Point mo = this.ExternalBasePoint;
                myPrimitive.Move(mo);
            }

            if (o.IsExternal)
            {
                taPrimitive = (ValleLia.Primitives.CylinderVarious)taPrimitive.Clone();

                Math.Point mo = o.ExternalBasePoint;
                taPrimitive.Move(mo);
            }

            // Shapes count as near when the primitives match within 0.001. An entity of another
            // type is never near.
            if (!myPrimitive.IsNear(taPrimitive, 0.001))
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }


        /// <summary>
        /// 干渉検査時に基本的にどっちの方向に垂直であるべきか方向ベクトルを返す。
        /// </summary>
        public override Math.Point GetInterferenceNormal()
        {
            // The lower face normal and vector serve as the interference directions.
            return this.Normal;
        }


        /// <summary>
        /// 干渉検査時に基本的にどっちの方向であるべきか方向ベクトルを返す。
        /// </summary>
        public override Math.Point GetInterferenceVector()
        {
            return this.Vector;
        }
        #endregion


        #region IMove メンバ


        /// <summary>
        /// 指定された移動引数により移動する
        /// </summary>
        public virtual void Move(MoveArg arg)
        {
            // The move vector is applied to the primitive as one translation.
            this.Backup();

            // 移動する
            this.primitive.Move(arg.MoveVector);

            GC.KeepAlive(this);
        }
        #endregion


        #region IRotate メンバ


        /// <summary>
        /// 指定された回転引数により回転する
        /// </summary>
        public virtual void Rotate(RotateArg arg)
        {
            this.Backup();

            // 基準点を原点に移す行列を作り、移動する
            Math.Point negative = -arg.BasePoint;
            // Rotation is done about arg.BasePoint by moving it to the origin, rotating, and
            // moving back. For example, base (10,0,0) and 90° about Z take a point at (20,0,0) to
            // (10,10,0).
            this.primitive.Move(negative);

            // 回転する
            this.primitive.Rotate(arg.RotateMatrix);

            // 基準点を元の位置に戻す
            this.primitive.Move(arg.BasePoint);

            GC.KeepAlive(this);
        }
        #endregion

        #region IScale メンバ


        /// <summary>
        /// 指定された拡大縮小引数により縮小する
        /// </summary>
        public virtual void Scale(ScaleArg arg)
        {
            this.Backup();

            // 基準点を原点に移す行列を作り、移動する
            Math.Point negative = -arg.BasePoint;
            // Scaling about arg.BasePoint uses the same move to origin, transform, and move back.
            this.primitive.Move(negative);

            // 拡大する
            this.primitive.Scale(arg.Scale);

            // 基準点を元の位置に戻す
            this.primitive.Move(arg.BasePoint);

            GC.KeepAlive(this);
        }
        #endregion


        #region IReverse メンバ


        /// <summary>
        /// 指定された反転引数により反転する
        /// </summary>
        public virtual void Reverse(ReverseArg arg)
        {
            this.Backup();

            // 基準点を原点に移す行列を作り、移動する
            Math.Point negative = -arg.BasePoint;
            // Mirroring about arg.BasePoint follows the same pattern, with each axis reversed per
            // its flag.
            this.primitive.Move(negative);

            // 反転する
            this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

            // 基準点を元の位置に戻す
            this.primitive.Move(arg.BasePoint);

            GC.KeepAlive(this);
        }
        #endregion


        #region IMeasure メンバ


        /// <summary>
        /// 寸法引数により寸法操作を行います
        /// </summary>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            double newStraightLower = 0;
            double newStraightUpper = 0;
            string newValue = null;

            // Measuring a point against itself is rejected before Backup.
            if (arg.BasePointName == arg.MovePointName)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Backup is recorded before the point names are resolved, so a lookup or measure
            // failure below still leaves that backup in place.
            this.Backup();

            Math.Point basePoint;
            newValue = null;
            // Point names are turned into coordinates through GetParameter, so only names it
            // resolves, such as the search point names, can be measured.
            if (!this.GetParameter(arg.BasePointName, ref newValue))
            {
                GC.KeepAlive(this);
                return false;
            }
            basePoint = Math.Point.Parse(newValue);

            Math.Point movePoint;
            if (!this.GetParameter(arg.MovePointName, ref newValue))
            {
                GC.KeepAlive(this);
                return false;
            }
            movePoint = Math.Point.Parse(newValue);

            // Both points on the lower face: the lower face is measured as a circle, and the
            // circle's new radius and center are written back to the lower ellipse.
            if (((arg.BasePointLabel.EndsWith("OfLower") && (arg.MovePointLabel.EndsWith("OfLower")))))
            {
                Math.Circle temp = new Math.Circle();
                temp.Center = primitive.ShapeOfLower.Center;
                temp.Normal = primitive.ShapeOfLower.Normal;
                temp.Vector = primitive.ShapeOfLower.Vector;
                temp.Radius = this.RadiusOfLower;
                if (!arg.MeasureMoveCircle(ref temp, basePoint, movePoint))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // Both lower radii take the measured circle's radius, so the face stays a circle.
                this.primitive.ShapeOfLower.XRadius = temp.Radius;
                this.primitive.ShapeOfLower.YRadius = temp.Radius;
                this.primitive.ShapeOfLower.Center = temp.Center;
            }
            else if ((arg.BasePointLabel.EndsWith("OfUpper") && (arg.MovePointLabel.EndsWith("OfUpper"))))
            {
                Math.Circle temp = new Math.Circle();
                temp.Center = primitive.ShapeOfUpper.Center;
                temp.Normal = primitive.ShapeOfUpper.Normal;
                temp.Vector = primitive.ShapeOfUpper.Vector;
                temp.Radius = this.RadiusOfUpper;
                if (!arg.MeasureMoveCircle(ref temp, basePoint, movePoint))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                this.primitive.XRadiusOfUpper = temp.Radius;
                this.primitive.YRadiusOfUpper = temp.Radius;
                // The upper center is not stored, so the lower center is shifted by however far
                // the measured upper center moved.
                Math.Point difference = temp.Center - this.primitive.ShapeOfUpper.Center;
                this.primitive.ShapeOfLower.Center += difference;
            }
            else if (arg.BasePointLabel.EndsWith("OfLower") && arg.MovePointLabel.EndsWith("OfPassLower") || arg.BasePointLabel.EndsWith("OfPassLower") && arg.MovePointLabel.EndsWith("OfLower"))
            {
                // A lower face point against a pass-lower point measures a new StraightOfLower
                // along the lower ellipse.
                if (!arg.MeasureMoveDepth(primitive.ShapeOfLower, ref newStraightLower, basePoint, movePoint, true))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                // When the lower face point is the one that moves, the lower center shifts along
                // Normal by old minus new length. Going from 20 to 25 moves it 5 against Normal;
                // when the pass point moves, only the length changes.
                if (arg.MovePointLabel.EndsWith("OfLower"))
                {
                    Math.Point newShift = this.Normal * (this.StraightOfLower - newStraightLower);
                    this.primitive.ShapeOfLower.Center += newShift;
                }
                this.primitive.StraightOfLower = newStraightLower;
            }
            else if (arg.BasePointLabel.EndsWith("OfUpper") && arg.MovePointLabel.EndsWith("OfPassUpper") || arg.BasePointLabel.EndsWith("OfPassUpper") && arg.MovePointLabel.EndsWith("OfUpper"))
            {
                if (!arg.MeasureMoveDepth(primitive.ShapeOfUpper, ref newStraightUpper, basePoint, movePoint, true))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                // When the pass-upper point moves, the lower center shifts along the upper normal
                // by old minus new length; otherwise only StraightOfUpper changes.
                if (arg.MovePointLabel.EndsWith("OfPassUpper"))
                {
                    double f = this.StraightOfUpper - newStraightUpper;
                    Math.Point vector = primitive.ShapeOfUpper.Normal * f;
                    this.primitive.ShapeOfLower.Center += vector;
                }
                this.primitive.StraightOfUpper = newStraightUpper;
            }
            else if (ValleLia.Math.Calc.IsNearValue(this.Theta, 90) && ((arg.BasePointLabel.EndsWith("OfLower") && (arg.MovePointLabel.EndsWith("OfUpper"))) || (arg.BasePointLabel.EndsWith("OfUpper") && (arg.MovePointLabel.EndsWith("OfLower")))))
            {
                // At a tilt of about 90° a lower-to-upper measurement changes a straight part. It
                // uses StraightOfUpper when the measure direction is parallel to Vector and
                // StraightOfLower when it is parallel to Normal. If it is parallel to neither,
                // nothing changes and true is returned.
                if (Math.Point.IsParallel(this.Vector, arg.Vector))
                {
                    double newDepth = 0;
                    if (!arg.MeasureMoveDepth(primitive.ShapeOfUpper, ref newDepth, basePoint, movePoint, true))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    // The measured depth is reduced to depth × (1 − 1/AfterRate) before it is
                    // added. For a depth of 30 and AfterRate 1.5 that is 30 − 20 = 10.
                    newDepth = newDepth - (1.0 / arg.AfterRate * newDepth);
                    if (arg.MovePointLabel.EndsWith("OfLower"))
                    {
                        Math.Point newShift = this.Vector * newDepth;
                        this.primitive.ShapeOfLower.Center += newShift;
                    }
                    this.primitive.StraightOfUpper += newDepth;
                }
                else if (Math.Point.IsParallel(this.Normal, arg.Vector))
                {
                    double newDepth = 0;
                    if (!arg.MeasureMoveDepth(primitive.ShapeOfLower, ref newDepth, basePoint, movePoint, true))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    newDepth = newDepth - (1.0 / arg.AfterRate * newDepth);
                    if (arg.MovePointLabel.EndsWith("OfLower"))
                    {
                        Math.Point newShift = this.Normal * newDepth;
                        this.primitive.ShapeOfLower.Center -= newShift;
                    }
                    this.primitive.StraightOfLower += newDepth;
                }
            }
            else
            {
                return false;
            }

            GC.KeepAlive(this);
            return true;
        }
        #endregion


        #region ICreatePrimitiveList メンバ


        public virtual PrimitiveList CreatePrimitiveList()
        {
            PrimitiveList retList = new PrimitiveList();
            // The list holds a clone, so callers cannot change this entity through it.
            retList.Add(this.primitive.Clone());
            GC.KeepAlive(this);
            return retList;
        }
        #endregion


        #region IModifyOnAxis メンバ


        /// <summary>
        /// 指定されたモディファイ軸引数によりモディファイする
        /// </summary>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            this.Backup();
            if (arg.Name == "CenterPointOfLower")
            {
                double arg_value = arg.Value;
                // The tracker value becomes the new StraightOfLower through the helper. The lower
                // center moves against Normal by the growth, so straight 20 → 25 shifts it 5.
                double aboveMinimumValue = Calc.GetAboveMinimumValue(true, this.StraightOfLower, arg_value);
                Math.Point moveVector = this.Normal * (aboveMinimumValue - this.StraightOfLower);
                this.primitive.ShapeOfLower.Center -= moveVector;
                this.primitive.StraightOfLower = aboveMinimumValue;
            }
            else if (arg.Name == "CenterPointOfUpper")
            {
                double arg_value = arg.Value;
                double aboveMinimumValue2 = Calc.GetAboveMinimumValue(true, this.StraightOfUpper, arg_value);
                // Only the upper length changes; the upper face moves with it because it is placed
                // relative to the lower one.
                this.primitive.StraightOfUpper = aboveMinimumValue2;
            }
            GC.KeepAlive(this);
        }
        #endregion


        /// <summary>
        /// Handles the eight radius tracker names. Each lower radius is capped at DeflectionOfUpper
        /// and each upper radius at DeflectionOfLower. IsBaseOppositePoint keeps the opposite edge
        /// fixed by moving the lower center.
        /// </summary>
        public virtual void ModifyRadiusOfCircle(ModifyRadiusOfCircleArg arg)
        {
            this.Backup();
            if (arg.Name == "TopPointOfLower" || arg.Name == "BottomPointOfLower")
            {
                double radius = Calc.RoundEntity(arg.Radius);
                // Rounded first, then capped at DeflectionOfUpper to keep the lower radius within
                // the upper deflection.
                if (radius > this.DeflectionOfUpper)
                {
                    radius = this.DeflectionOfUpper;
                }
                // With the opposite edge fixed, the center moves by the radius change toward the
                // dragged edge. Radius 10 → 12 from the top moves the center +2 along YVector: the
                // top edge moves 4 and the bottom stays.
                if (arg.IsBaseOppositePoint)
                {
                    if (arg.Name == "TopPointOfLower")
                    {
                        Math.Point shift = this.YVector * (this.RadiusOfLower - radius);
                        this.primitive.ShapeOfLower.Center -= shift;
                    }
                    else
                    {
                        Math.Point shift = this.YVector * (this.RadiusOfLower - radius);
                        this.primitive.ShapeOfLower.Center += shift;
                    }
                }
                this.primitive.ShapeOfLower.XRadius = radius;
                this.primitive.ShapeOfLower.YRadius = radius;
            }
            else if (arg.Name == "RightPointOfLower" || arg.Name == "LeftPointOfLower")
            {
                double deflectionOfUpper = this.DeflectionOfUpper;
                double radius;
                // Without a fixed opposite edge the radius changes about the center.
                // deflectionOfUpper keeps its current value and is written back unchanged.
                if (!arg.IsBaseOppositePoint)
                {
                    radius = Calc.RoundEntity(arg.Radius);
                    if (radius > this.DeflectionOfUpper)
                    {
                        radius = this.DeflectionOfUpper;
                    }
                }
                else
                {
                    // With a fixed opposite edge the same calculation as the plane case of
                    // LowerVectorStretch is applied: the deflection changes by ΔR × sin(Theta),
                    // and there is a fallback formula when the radius would pass the deflection.
                    radius = Calc.RoundEntity(arg.Radius);
                    double d = Angle.ToRadian(this.Theta);
                    double sinTheta = System.Math.Tan(d) * System.Math.Cos(d);
                    double deflectionChange = (radius - this.RadiusOfLower) * sinTheta;
                    if (arg.Name == "RightPointOfLower")
                    {
                        deflectionOfUpper += deflectionChange;
                    }
                    else
                    {
                        deflectionOfUpper -= deflectionChange;
                    }
                    // Unlike the stretch helper, the fallback is triggered when the radius exceeds
                    // the adjusted deflection alone, without adding StraightOfUpper.
                    if (radius > deflectionOfUpper)
                    {
                        if (arg.Name == "RightPointOfLower")
                        {
                            double overlap = this.RadiusOfLower - this.DeflectionOfUpper;
                            double growth = overlap / (sinTheta - 1.0);
                            radius = this.RadiusOfLower + growth;
                        }
                        else
                        {
                            double overlap2 = this.RadiusOfLower - this.DeflectionOfUpper;
                            double shrink = overlap2 / (sinTheta + 1.0);
                            radius = this.RadiusOfLower - shrink;
                        }
                        deflectionOfUpper = radius;
                    }
                    if (arg.Name == "RightPointOfLower")
                    {
                        Math.Point shift = this.Vector * (this.RadiusOfLower - radius);
                        this.primitive.ShapeOfLower.Center -= shift;
                    }
                    else
                    {
                        Math.Point shift = this.Vector * (this.RadiusOfLower - radius);
                        this.primitive.ShapeOfLower.Center += shift;
                    }
                }
                this.primitive.DeflectionOfUpper = deflectionOfUpper;
                this.primitive.ShapeOfLower.XRadius = radius;
                this.primitive.ShapeOfLower.YRadius = radius;
            }
            else if (arg.Name == "TopPointOfUpper" || arg.Name == "BottomPointOfUpper")
            {
                // Upper counterpart of the top and bottom case: the cap is DeflectionOfLower, and
                // the shift is along the entity's YVector applied to the lower center.
                double radius = Calc.RoundEntity(arg.Radius);
                if (radius > this.DeflectionOfLower)
                {
                    radius = this.DeflectionOfLower;
                }
                if (arg.IsBaseOppositePoint)
                {
                    if (arg.Name == "TopPointOfUpper")
                    {
                        Math.Point shift = this.YVector * (this.RadiusOfUpper - radius);
                        this.primitive.ShapeOfLower.Center -= shift;
                    }
                    else
                    {
                        Math.Point shift = this.YVector * (this.RadiusOfUpper - radius);
                        this.primitive.ShapeOfLower.Center += shift;
                    }
                }
                this.primitive.XRadiusOfUpper = radius;
                this.primitive.YRadiusOfUpper = radius;
            }
            else if (arg.Name == "RightPointOfUpper" || arg.Name == "LeftPointOfUpper")
            {
                double deflectionOfLower = this.DeflectionOfLower;
                double radius;
                if (!arg.IsBaseOppositePoint)
                {
                    radius = Calc.RoundEntity(arg.Radius);
                    if (radius > this.DeflectionOfLower)
                    {
                        radius = this.DeflectionOfLower;
                    }
                }
                else
                {
                    // Upper counterpart of the side case with a fixed opposite edge, mirroring
                    // UpperVectorStretch's plane branch for radius, deflection and fallback.
                    radius = Calc.RoundEntity(arg.Radius);
                    double d = Angle.ToRadian(this.Theta);
                    double sinTheta2 = System.Math.Tan(d) * System.Math.Cos(d);
                    double deflectionChange2 = (radius - this.RadiusOfUpper) * sinTheta2;
                    if (arg.Name == "RightPointOfUpper")
                    {
                        deflectionOfLower += deflectionChange2;
                    }
                    else
                    {
                        deflectionOfLower -= deflectionChange2;
                    }
                    if (radius > deflectionOfLower)
                    {
                        if (arg.Name == "RightPointOfUpper")
                        {
                            double overlap3 = this.RadiusOfUpper - this.DeflectionOfLower;
                            double growth2 = overlap3 / (sinTheta2 - 1.0);
                            radius = this.RadiusOfUpper + growth2;
                        }
                        else
                        {
                            double overlap4 = this.RadiusOfUpper - this.DeflectionOfLower;
                            double shrink2 = overlap4 / (sinTheta2 + 1.0);
                            radius = this.RadiusOfUpper - shrink2;
                        }
                        deflectionOfLower = radius;
                    }
                    if (arg.Name == "RightPointOfUpper")
                    {
                        ValleLia.Math.Ellipse temp = this.primitive.ShapeOfUpper;
                        double difference = this.RadiusOfUpper - radius;
                        Math.Point vector = temp.Vector * difference;
                        this.primitive.ShapeOfLower.Center -= vector;
                        // Besides the move along the upper face vector, the lower center gets a
                        // shift along Normal of the radius difference times sin(Theta), with signs
                        // reversed for the left edge, the same correction as UpperVectorStretch.
                        Math.Point shift = this.Normal * (this.RadiusOfUpper - radius) * System.Math.Sin(d);
                        this.primitive.ShapeOfLower.Center += shift;
                    }
                    else
                    {
                        ValleLia.Math.Ellipse temp = this.primitive.ShapeOfUpper;
                        double difference = this.RadiusOfUpper - radius;
                        Math.Point vector = temp.Vector * difference;
                        this.primitive.ShapeOfLower.Center += vector;
                        Math.Point shift = this.Normal * (this.RadiusOfUpper - radius) * System.Math.Sin(d);
                        this.primitive.ShapeOfLower.Center -= shift;
                    }
                }
                this.primitive.DeflectionOfLower = deflectionOfLower;
                this.primitive.XRadiusOfUpper = radius;
                this.primitive.YRadiusOfUpper = radius;
            }
        }


        /// <summary>
        /// The tracker's X value changes DeflectionOfUpper and its Y value adds to
        /// DeflectionOfLower. Both are then raised to at least the opposite face's radius. For
        /// example, Theta 30, DeflectionOfUpper 20 and X 5 give 15, which is raised to 18 if
        /// RadiusOfLower is 18.
        /// </summary>
        public virtual void ModifyOnPlane(ModifyOnPlaneArg arg)
        {
            this.Backup();
            double XValue = arg.XValue;
            double YValue = arg.YValue;
            double value2 = this.DeflectionOfLower + YValue;
            double deflectionOfUpper = this.DeflectionOfUpper;
            // The sign of X depends on the tilt: a positive Theta subtracts it, and zero or a
            // negative Theta adds it.
            if (this.Theta > 0.0)
            {
                deflectionOfUpper -= XValue;
            }
            else
            {
                deflectionOfUpper = XValue + deflectionOfUpper;
            }
            if (deflectionOfUpper < this.RadiusOfLower)
            {
                deflectionOfUpper = this.RadiusOfLower;
            }
            if (value2 < this.RadiusOfUpper)
            {
                value2 = this.RadiusOfUpper;
            }
            this.primitive.DeflectionOfLower = value2;
            this.primitive.DeflectionOfUpper = deflectionOfUpper;
        }


        /// <summary>
        /// 指定されたモディファイ角度引数によりモディファイする
        /// </summary>
        public virtual void ModifyAngle(ModifyAngleArg arg)
        {
            this.Backup();
            if (arg.Name == "CenterPointOfPassUpper")
            {
                // 度数を回転する
                ValleLia.Primitives.CylinderVarious temp = this.primitive;
                // The tracker angle is added to Theta, and the primitive is updated directly
                // rather than through the Theta setter.
                temp.Theta += arg.Angle;
                if (System.Math.Abs(this.Theta) > 360.0)
                {
                    double roundValue;
                    ValleLia.Primitives.CylinderVarious temp2 = this.primitive;
                    // Whole turns are removed when Theta goes past 360. For example, 400 gives
                    // (int)400 / 360 × 360 = 360, leaving 40.
                    roundValue = (int)System.Math.Abs(this.Theta) / 360 * 360;
                    this.primitive.Theta = temp2.Theta - roundValue;
                }
                // The result is clamped to ±135, the same range CheckParameters accepts.
                if (this.Theta > 135.0)
                {
                    this.primitive.Theta = 135.0;
                }
                else if (this.Theta < -135.0)
                {
                    this.primitive.Theta = -135.0;
                }
            }
        }


        /// <summary>
        /// プリミティブが使用する隠線パラメータの設定を取得・設定する
        /// </summary>
        public virtual ushort PrimitiveHL_Flags
        {
            get
            {
                ushort flags = this.primitive.HL_Flags;
                GC.KeepAlive(this);
                return flags;
            }
            set
            {
                // Backup is recorded only when the flags actually change.
                if (this.PrimitiveHL_Flags != value)
                {
                    this.Backup();
                    this.primitive.HL_Flags = value;
                }
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// 陰影の面のアルファ面タイプを指します。
        /// </summary>
        public virtual ShadingSettings.AlphaTypes ShadingAlphaType
        {
            get
            {
                ShadingSettings.AlphaTypes Flags = this.primitive.ShadingAlphaType;
                GC.KeepAlive(this);
                return Flags;
            }
            set
            {
                // Backup is recorded only when the alpha type actually changes.
                if (this.primitive.ShadingAlphaType != value)
                {
                    this.Backup();
                    this.primitive.ShadingAlphaType = value;
                }
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// Finds which of the eight face edge points lie inside the selection range, turns them
        /// into stretch type codes, and applies them. Nothing is backed up or changed when no code
        /// results, including when all eight points are selected.
        /// </summary>
        public virtual void Stretch(StretchArg arg)
        {
            PointArray cylinderVariousEdgePoints = this.GetCylinderVariousEdgePoints();
            // The flags come back for the eight points, in the order GetCylinderVariousEdgePoints
            // built them, and GetStretchType reads them by position.
            bool[] indexOfInsideEdgePoints = arg.SelectRange.GetIndexOfInsideEdgePoints(cylinderVariousEdgePoints);
            Int32Collection List = this.GetStretchType(indexOfInsideEdgePoints);
            // Backup happens once here for the whole stretch, before any helper changes the
            // primitive or deletes the entity.
            if (List.Count > 0)
            {
                this.Backup();
                this.CylinderVariousStretch(arg, List);
            }
        }
    }
}
