/*
 * Wraps a Primitives.CubeVarious shape as a CAD entity that can be edited, stored, drawn, snapped
 * to and transformed, while the primitive itself holds all geometry and style values. Public
 * properties read straight from the primitive and, only when a value really changes, call Backup
 * before writing. Several dimension setters save BasePoint and write it back, so the anchor chosen
 * by arrangeBaseID stays put while the shape is resized. Named points and edge lines feed snap
 * points, trackers and the string-based GetParameter and SetParameter, so those names must agree
 * with the ones that ModifyOnAxis, ModifyAngle and MeasureMove compare against. Stretch maps the
 * selected corners to numbered stretch types and applies them through private helpers that write
 * the primitive directly after one Backup.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using StringCollection = System.Collections.Specialized.StringCollection;

#nullable enable
//------------------------------------------------------------
// 汎用 - 多様な形状
//------------------------------------------------------------
namespace ValleLia.Entities.General
{
    /// <summary>
    /// 汎用 - 多様な形状
    /// </summary>
    [Serializable]
    public class CubeVarious :
        CommonEntity,
        IMove,
        IRotate,
        IScale,
        IReverse,
        IMeasure,
        ICreatePrimitiveList,
        IModifyOnAxis,
        IModifyAngle,
        IModifyOnPlane,
        IDeleteRange,
        IPrimitiveHL_Flags,
        IShadingAlphaType,
        IStretch
    {
        /// <summary>
        /// Holds every shape, pen, hatch and shading value of this entity; the properties, Copy,
        /// Read, Write and the drawing methods all go through it. In this class ShapeOfUpper and
        /// the pass and bend rectangles are only ever read, and every change of position is made
        /// through ShapeOfLower.Center.
        /// </summary>
        private Primitives.CubeVarious primitive;   // 基本形状
        /// <summary>
        /// Picks the point that BasePoint reports and moves: 0 is the lower-face centre and 1 the
        /// upper-face centre, and the getter treats any other value like 0. It is copied, read and
        /// written alongside the primitive.
        /// </summary>
        private int arrangeBaseID;                  // 増築基準形状

        /// <summary>
        /// 汎用 - 多様な形状を取得または設定するクラスの新しいインスタンスを生成します。
        /// </summary>
        public CubeVarious()
        {
            // The field is never reassigned after this, so every accessor can use it without a
            // null check, and Copy fills this same instance rather than replacing it.
            primitive = new Primitives.CubeVarious();
        }

        /// <summary>
        /// 正面方向を取得または設定します。
        /// </summary>
        public ValleLia.Math.Point Vector
        { get => primitive.ShapeOfLower.Vector;
            // The comparison comes before Backup, so writing the current value adds no undo step.
            // The vector is stored as given, with no rounding or normalising here, and YVector and
            // the pass-corner calculations use it on every read.
            set
            {
                if (Vector == value) return;
                Backup();
                primitive.ShapeOfLower.Vector = value;
            }
        }
        /// <summary>
        /// Ｙ方向ベクトルを取得します。
        /// </summary>
        public ValleLia.Math.Point YVector
        { get
            {
                // Recomputed on every read as Cross(Normal, Vector) and never stored, so it
                // follows any change to either vector. Swapping the two arguments would flip its
                // sign, and with it the direction of the Y-axis trackers and of the pass-corner
                // calculations that use it.
                ValleLia.Math.Point rc;

                // 法線ベクトルの取得
                ValleLia.Math.Point normal = Normal;

                // 図形の正面方向ベクトルの取得
                ValleLia.Math.Point vector = Vector;

                // Ｙ方向ベクトルの算出
                rc = ValleLia.Math.Point.Cross(normal, vector);

                return rc;
            }
        }
        /// <summary>
        /// 法線方向を取得または設定します。
        /// </summary>
        public ValleLia.Math.Point Normal
        { get => primitive.ShapeOfLower.Normal;
            // Same rule as Vector: an unchanged value returns before Backup. Because YVector is
            // derived from Normal, it changes as well after a write here.
            set
            {
                if (Normal == value) return;
                Backup();
                primitive.ShapeOfLower.Normal = value;
            }
        }

        /// <summary>
        /// 線色を取得または設定します。
        /// </summary>
        public override short PenColor
        {
            get => primitive.PenColor;
            set
            {
                // All three pen setters work the same way: compare with the current value, and
                // only on a change take a Backup and write to the primitive, so a no-op assignment
                // leaves no undo step.
                if (PenColor != value)
                {
                    Backup();
                    primitive.PenColor = value;
                }
            }
        }
        /// <summary>
        /// 線幅を取得または設定します。
        /// </summary>
        public override short PenWidth
        {
            get => primitive.PenWidth;
            set
            {
                if (PenWidth != value)
                {
                    Backup();
                    primitive.PenWidth = value;
                }
            }
        }
        /// <summary>
        /// 線種を取得または設定します。
        /// </summary>
        public override short PenPattern
        {
            get => primitive.PenPattern;
            set
            {
                if (PenPattern != value)
                {
                    Backup();
                    primitive.PenPattern = value;
                }
            }
        }

        /// <summary>
        /// ハッチスタイルを取得または設定します。
        /// -1：なし,
        /// 0～：定義済みのハッチスタイル
        /// </summary>
        public override short HatchStyle
        {
            get => primitive.HatchStyle;
            set
            {
                // A new style also resets the pitch to that style's default from
                // Application.HatchStyles, which overwrites any pitch set earlier through
                // HatchPitch.
                if (primitive.HatchStyle != value)
                {
                    Backup();
                    primitive.HatchStyle = value;
                    primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
                }
            }
        }

        /// <summary>
        /// ハッチスタイルの種類を取得または設定します。
        /// 0～：定義済みのハッチスタイル基本種類
        /// </summary>
        public override short HatchStyleType
        {
            // The type is not stored; it is derived from the stored style ID each time it is read.
            get => Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);
            set
            {
                // The requested type and the current effective pitch (the HatchPitch getter, which
                // falls back to the style default when the stored pitch is below 0.1) choose the
                // nearest style ID. Only that ID is stored.
                short hatchStyleWork = Application.HatchStyles.GetNearID(value, HatchPitch);
                if (primitive.HatchStyle != hatchStyleWork)
                {
                    Backup();
                    primitive.HatchStyle = hatchStyleWork;
                    Primitives.CubeVarious hsPrimitive = primitive;
                    short id = hsPrimitive.HatchStyle;
                    // The pitch is filled from the new style's default only when the ID is
                    // positive and the stored pitch is below 0.1, so a pitch of 0.1 or more that
                    // was set explicitly survives a change of hatch type.
                    if (id > 0 && hsPrimitive.HatchPitch < 0.1f)
                    {
                        primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(id);
                    }
                }
            }
        }

        /// <summary>
        /// ハッチ間隔を取得または設定します。
        /// </summary>
        public override float HatchPitch
        {
            get
            {
                float rc;
                Primitives.CubeVarious hsPrimitive = primitive;
                rc = hsPrimitive.HatchPitch;
                // A stored pitch below 0.1 counts as unset, and the reader gets the default for
                // the current style ID instead; for example, a stored pitch of 0 returns
                // HatchStyles.GetHatchPitch for the stored style.
                if (rc < 0.1f)
                {
                    short id = hsPrimitive.HatchStyle;
                    rc = Application.HatchStyles.GetHatchPitch(id);
                }
                return rc;
            }
            set
            {
                if (primitive.HatchPitch != value)
                {
                    // Values below 0.1 are dropped without a Backup, which keeps the getter's
                    // "below 0.1 means unset" rule from being reached through this setter.
                    if (value >= 0.1f)
                    {
                        Backup();
                        primitive.HatchPitch = value;
                        // HatchStyleType is read while the old style ID is still stored, so it
                        // gives the old type. HatchPitch now returns the new pitch, so the new ID
                        // is the one nearest to that type at the new spacing.
                        primitive.HatchStyle = Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
                    }
                }
            }
        }

        /// <summary>
        /// ハッチ線幅を取得または設定します。
        /// </summary>
        public override short HatchWidth
        {
            get
            {
                short width = primitive.HatchWidth;
                // A stored width of 0 reads as 1; every other stored value, negatives included, is
                // returned unchanged.
                return width == 0 ? (short)1 : width;
            }
            set
            {
                if (primitive.HatchWidth != value)
                {
                    // Zero is rejected without a Backup, so a stored 0 can only change through a
                    // non-zero write; negative values are accepted.
                    if (value != 0)
                    {
                        Backup();
                        primitive.HatchWidth = value;
                    }
                }
            }
        }

        /// <summary>
        /// 描画属性を取得または設定します。
        /// </summary>
        public override PaintFlags Paint
        {
            get => primitive.Paint;
            set
            {
                // Same change-then-Backup rule. CreateDrawEntity may draw a clone with a different
                // Paint value, but it never writes back to this one.
                if (primitive.Paint != value)
                {
                    Backup();
                    primitive.Paint = value;
                }
            }
        }

        /// <summary>
        /// CG用色を取得または設定します。
        /// </summary>
        public override uint CGColor
        { get => primitive.CGColor;
            set
            {
                // In check mode CreateShadingEntity sets a check colour on a clone only, so the
                // colour stored here is kept.
                if (primitive.CGColor != value)
                {
                    Backup();
                    primitive.CGColor = value;
                }
            }
        }

        /// <summary>
        /// 床下の土台を施工するかどうかを表す値を取得します。(基本的にモデルエンティティは施工する）
        /// </summary>
        public override bool UsedBaseFloor
        { get => IsModel; }

        /// <summary>
        /// 種類を取得または設定します 。
        /// </summary>
        public Primitives.CubeVarious.TypeFlag Type
        {
            get => primitive.Type;
            set
            {
                // Changing the type does not save and restore BasePoint; only the dimension
                // setters below re-anchor the shape.
                if (this.Type != value)
                {
                    Backup();
                    primitive.Type = value;
                }
            }
        }
        /// <summary>
        /// 上面の横を取得または設定します。
        /// </summary>
        public double WidthOfUpper
        { get => primitive.WidthOfUpper;
            set
            {
                // The value is rounded with Calc.RoundEntity before the comparison, so a write
                // that rounds to the current width is a no-op and takes no Backup.
                value = Math.Calc.RoundEntity(value);
                if (WidthOfUpper != value)
                {
                    // 復旧用データのバックアップ
                    Backup();

                    // 基点(境界ボックス左下隅からの相対位置)の保存
                    ValleLia.Math.Point basePoint = this.BasePoint;

                    // BasePoint was read before this write and is assigned back after it. When
                    // ArrangeBaseID is 1 the anchor is the upper-face centre, and the BasePoint
                    // setter moves ShapeOfLower.Center by the offset that puts that anchor back
                    // where it was. If the anchor did not move, the BasePoint setter returns
                    // early.
                    primitive.WidthOfUpper = value;

                    // 保存した基点の位置に戻す
                    this.BasePoint = basePoint;
                }
            }
        }
        /// <summary>
        /// 上面の縦を取得または設定します。
        /// </summary>
        public double HeightOfUpper
        { get => primitive.HeightOfUpper;
            set
            {
                value = Math.Calc.RoundEntity(value);
                if (HeightOfUpper != value)
                {
                    // 復旧用データのバックアップ
                    Backup();

                    // 基点(境界ボックス左下隅からの相対位置)の保存
                    ValleLia.Math.Point basePoint = this.BasePoint;

                    // Same save, write and restore pattern as WidthOfUpper, applied to the upper
                    // face's height.
                    primitive.HeightOfUpper = value;

                    // 保存した基点の位置に戻す
                    this.BasePoint = basePoint;
                }
            }
        }
        /// <summary>
        /// 下面の横を取得または設定します。
        /// </summary>
        public double WidthOfLower
        { get => primitive.ShapeOfLower.Width;
            set
            {
                value = Math.Calc.RoundEntity(value);
                if (WidthOfLower != value)
                {
                    // 復旧用データのバックアップ
                    Backup();

                    // 基点(境界ボックス左下隅からの相対位置)の保存
                    ValleLia.Math.Point basePoint = this.BasePoint;

                    // Writes the lower rectangle's width directly. The BasePoint save and restore
                    // around it is what keeps the anchored centre fixed, should the upper-face
                    // centre shift because of this change.
                    primitive.ShapeOfLower.Width = value;

                    // 保存した基点の位置に戻す
                    this.BasePoint = basePoint;
                }
            }
        }
        /// <summary>
        /// 下面の縦を取得または設定します。
        /// </summary>
        public double HeightOfLower
        { get => primitive.ShapeOfLower.Height;
            set
            {
                value = ValleLia.Math.Calc.RoundEntity(value);
                if (this.HeightOfLower != value)
                {
                    // 復旧用データのバックアップ
                    Backup();

                    // 基点(境界ボックス左下隅からの相対位置)の保存
                    ValleLia.Math.Point basePoint = this.BasePoint;

                    // The lower rectangle's height is written directly; the rounding, comparison
                    // and re-anchoring work as in the other dimension setters.
                    primitive.ShapeOfLower.Height = value;

                    // 保存した基点の位置に戻す
                    this.BasePoint = basePoint;
                }
            }
        }
        /// <summary>
        /// 上面の偏差を取得または設定します。
        /// </summary>
        public double DeflectionOfUpper
        { get => primitive.DeflectionOfUpper;
            set
            {
                value = ValleLia.Math.Calc.RoundEntity(value);
                if (DeflectionOfUpper != value)
                {
                    // 復旧用データのバックアップ
                    Backup();

                    // 基点(境界ボックス左下隅からの相対位置)の保存
                    ValleLia.Math.Point basePoint = this.BasePoint;

                    // DeflectionOfUpper must stay at least half of WidthOfLower for
                    // CheckParameters to pass; this setter does not enforce that, but the stretch,
                    // tracker and plane handlers do clamp to it.
                    primitive.DeflectionOfUpper = value;

                    // 保存した基点の位置に戻す
                    this.BasePoint = basePoint;
                }
            }
        }
        /// <summary>
        /// 下面の偏差を取得または設定します。
        /// </summary>
        public double DeflectionOfLower
        { get => primitive.DeflectionOfLower;
            set
            {
                value = ValleLia.Math.Calc.RoundEntity(value);
                if (DeflectionOfLower != value)
                {
                    // 復旧用データのバックアップ
                    Backup();

                    // 基点(境界ボックス左下隅からの相対位置)の保存
                    ValleLia.Math.Point basePoint = this.BasePoint;

                    // DeflectionOfLower has the matching rule against WidthOfUpper. The
                    // re-anchoring applies here just as for the widths.
                    primitive.DeflectionOfLower = value;

                    // 保存した基点の位置に戻す
                    this.BasePoint = basePoint;
                }
            }
        }
        /// <summary>
        /// 正面(Ｙ軸)方向のズレを取得または設定します。
        /// </summary>
        public double OffsetOfYVector
        { get => primitive.OffsetOfYVector;
            set
            {
                value = ValleLia.Math.Calc.RoundEntity(value);
                if (OffsetOfYVector != value)
                {
                    // 復旧用データのバックアップ
                    Backup();

                    // 基点(境界ボックス左下隅からの相対位置)の保存
                    ValleLia.Math.Point basePoint = this.BasePoint;

                    // The offset is rounded and re-anchored like the other dimensions.
                    // DeflectionPoint uses half of this value along the lower face's Y vector.
                    primitive.OffsetOfYVector = value;

                    // 保存した基点の位置に戻す
                    this.BasePoint = basePoint;
                }
            }
        }
        /// <summary>
        /// 上部側の直部長さを取得または設定します。
        /// </summary>
        public double StraightOfUpper
        { get => primitive.StraightOfUpper;
            set
            {
                // Unlike the other dimension setters, this value is compared and stored without
                // RoundEntity; the re-anchoring still applies.
                if (StraightOfUpper != value)
                {
                    // 復旧用データのバックアップ
                    Backup();

                    // 基点(境界ボックス左下隅からの相対位置)の保存
                    ValleLia.Math.Point basePoint = this.BasePoint;

                    primitive.StraightOfUpper = value;

                    // 保存した基点の位置に戻す
                    this.BasePoint = basePoint;
                }
            }
        }
        /// <summary>
        /// 下部側の直部長さを取得または設定します。
        /// </summary>
        public double StraightOfLower
        { get => primitive.StraightOfLower;
            set
            {
                value = Math.Calc.RoundEntity(value);
                if (StraightOfLower != value)
                {
                    // 復旧用データのバックアップ
                    Backup();

                    // 基点(境界ボックス左下隅からの相対位置)の保存
                    ValleLia.Math.Point basePoint = this.BasePoint;

                    // The lower straight length is rounded first and re-anchored like the others.
                    // DeflectionPoint and the CenterPointOfLower tracker both depend on this
                    // value.
                    primitive.StraightOfLower = value;

                    // 保存した基点の位置に戻す
                    this.BasePoint = basePoint;
                }
            }
        }
        /// <summary>
        /// 傾き角度を取得または設定します。
        /// </summary>
        public double Theta
        { get => primitive.Theta;
            set
            {
                value = Math.Calc.RoundEntity(value);
                if (Theta != value)
                {
                    // Theta is rounded like the dimensions but not re-anchored. ModifyAngle writes
                    // it up to three times in one edit, and each write that changes the value
                    // takes its own Backup.
                    Backup();
                    primitive.Theta = value;
                }
            }
        }
        /// <summary>
        /// 曲部内側半径を取得または設定します。
        /// </summary>
        public double CurveRadiusOfInside
        { get => primitive.CurveRadiusOfInside;
            set
            {
                value = Math.Calc.RoundEntity(value);
                if (CurveRadiusOfInside != value)
                {
                    // Stored rounded. GetPropertyState leaves the inner radius editable only while
                    // the primitive's inner type is SingleCurve, but this setter accepts a value
                    // in any state.
                    Backup();
                    primitive.CurveRadiusOfInside = value;
                }
            }
        }
        /// <summary>
        /// 曲部外側半径を取得または設定します。
        /// </summary>
        public double CurveRadiusOfOutside
        { get => primitive.CurveRadiusOfOutside;
            set
            {
                value = Math.Calc.RoundEntity(value);
                if (CurveRadiusOfOutside != value)
                {
                    // The outer radius follows the same rule as the inner one, tied to the
                    // primitive's outer type being SingleCurve.
                    Backup();
                    primitive.CurveRadiusOfOutside = value;
                }
            }
        }
        /// <summary>
        /// 下面の表示を行わない場合は真 (True)、指定しない場合は偽(False)を取得または設定します。
        /// </summary>
        public bool HideShapeOfLower
        { get => primitive.HideShapeOfLower;
            set
            {
                if (HideShapeOfLower != value)
                {
                    // Only the visibility flag changes; the geometry and the anchor stay as they
                    // are.
                    Backup();
                    primitive.HideShapeOfLower = value;
                }
            }
        }
        /// <summary>
        /// 上面の表示を行わない場合は真 (True)、指定しない場合は偽(False)を取得または設定します。
        /// </summary>
        public bool HideShapeOfUpper
        { get => primitive.HideShapeOfUpper;
            set
            {
                if (HideShapeOfUpper != value)
                {
                    Backup();
                    primitive.HideShapeOfUpper = value;
                }
            }
        }
        /// <summary>
        /// 増築基準形状を取得または設定します。
        /// </summary>
        public int ArrangeBaseID
        { get => arrangeBaseID;
            set
            {
                if (arrangeBaseID != value)
                {
                    // 復旧用データのバックアップ
                    Backup();
                    // Only the anchor choice changes; the shape does not move, but BasePoint
                    // reports a different point afterwards.
                    arrangeBaseID = value;
                }
            }
        }

        /// <summary>
        /// 基点を取得または設定します。
        /// </summary>
        public override ValleLia.Math.Point BasePoint
        { get
            {
                // ID 0 gives the lower-face centre, ID 1 gives the upper-face centre, and any
                // other ID falls back to the lower-face centre.
                int id = ArrangeBaseID;
                switch (id)
                {
                    case 0:
                        return CenterPointOfLower;
                    case 1:
                        return CenterPointOfUpper;
                }
                // 既定の応答
                return CenterPointOfLower;
            }
            set
            {
                // Returning early on an equal point means the dimension setters' restore step adds
                // no second Backup when the anchor did not move.
                if (BasePoint == value)
                    return;

                Backup();

                int id = ArrangeBaseID;
                switch (id)
                {
                    case 0:
                        // For anchor 0 the lower-face centre is simply placed at the value.
                        primitive.ShapeOfLower.Center = value;
                        break;
                    case 1:
                        {
                            ValleLia.Math.Point v1 = CenterPointOfLower;
                            ValleLia.Math.Point v2 = CenterPointOfUpper;
                            // For anchor 1 the current lower-to-upper offset is subtracted, so
                            // that the upper centre lands on the value. For example, lower
                            // (0,0,0), upper (0,0,100) and value (10,0,100) give the offset
                            // (0,0,100) and a new lower centre of (10,0,0).
                            ValleLia.Math.Point v = v2 - v1;
                            ValleLia.Math.Point v3 = value - v;
                            primitive.ShapeOfLower.Center = v3;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// 焦点位置を取得または設定します。
        /// </summary>
        public ValleLia.Math.Point FocusPoint
        { get
            {
                // 直部の値の取得
                ValleLia.Math.Point v1 = primitive.ShapeOfUpper.Normal * primitive.StraightOfUpper;
                // The focus lies StraightOfUpper back from the upper-face centre, against the
                // upper face's normal. For example, upper centre (0,0,100), normal (0,0,1) and a
                // straight length of 30 give (0,0,70).
                ValleLia.Math.Point v2 = primitive.ShapeOfUpper.Center - v1;
                return v2;
            }
            set
            {
                // Near-equality, not exact equality, decides the early return, so tiny differences
                // neither move the shape nor take a Backup.
                if (FocusPoint.IsNear(value))
                    return;

                // 復旧用データのバックアップ
                Backup();

                ValleLia.Math.Point v2 = FocusPoint;

                ValleLia.Math.Point v = value - v2;
                // The focus is never stored. The shape is translated by the difference between the
                // requested focus and the current one, applied to BasePoint, whose setter moves
                // ShapeOfLower.Center and takes a Backup of its own.
                ValleLia.Math.Point position = BasePoint + v;
                BasePoint = position;
            }
        }
        /// <summary>
        /// 中心位置を取得または設定します。
        /// </summary>
        public ValleLia.Math.Point CenterPoint
        { get
            {
                ValleLia.Math.Point point = new ValleLia.Math.Point();
                // Below 5 degrees of tilt the lower-face centre is used instead, because the
                // formula divides by tan(Theta/2), which is zero at Theta 0 and very small near
                // it.
                if (System.Math.Abs(primitive.Theta) >= 5)
                {
                    ValleLia.Math.Rectangle rect = primitive.ShapeOfPassLower;
                    point = rect.Center;
                    Primitives.CubeVarious primitive2 =
                        primitive;
                    double deflection = primitive2.DeflectionOfLower;
                    // The distance back from the lower pass rectangle's centre along the lower
                    // face's vector is DeflectionOfLower / tan(Theta/2). For example, Theta 90 and
                    // DeflectionOfLower 50 give 50 / tan(45°) = 50.
                    double tt = deflection /
                        System.Math.Tan(Angle.ToRadian(primitive2.Theta * 0.5));
                    ValleLia.Math.Point v = primitive.ShapeOfLower.Vector * tt;
                    point -= v;
                }
                else
                    point = primitive.ShapeOfLower.Center;
                return point;
            }
            set
            {
                if (CenterPoint.IsNear(value))
                    return;
                Backup();
                ValleLia.Math.Point v1 = CenterPoint;
                ValleLia.Math.Point v = value - v1;
                // Uses the same translate-by-difference step as FocusPoint. Because the getter
                // switches formula at 5 degrees, the point being moved is the lower-face centre
                // whenever |Theta| is below 5.
                ValleLia.Math.Point position = BasePoint + v;
                BasePoint = position;
            }
        }
        /// <summary>
        /// たわみ頂点を取得または設定します。
        /// </summary>
        public ValleLia.Math.Point DeflectionPoint
        { get
            {
                ValleLia.Math.Point point;
                // For |Theta| up to 90 the point sits half of OffsetOfYVector along the lower
                // face's Y vector, and StraightOfLower + DeflectionOfLower along its normal, from
                // the lower-face centre. Beyond 90 it is just the lower-face centre.
                if (System.Math.Abs(primitive.Theta) <= 90)
                {
                    ValleLia.Math.Point v1 = primitive.ShapeOfLower.YVector
                        * (primitive.OffsetOfYVector * 0.5);
                    Primitives.CubeVarious primitive2 =
                        primitive;
                    ValleLia.Math.Point v2 = primitive2.ShapeOfLower.Normal
                        * (primitive2.StraightOfLower
                            + primitive2.DeflectionOfLower);
                    // For example, centre (0,0,0), Y vector (0,1,0), normal (0,0,1), offset 20,
                    // straight length 30 and deflection 50 give (0,10,80).
                    point = primitive.ShapeOfLower.Center
                        + v2 + v1;
                }
                else
                    point = primitive.ShapeOfLower.Center;
                return point;
            }
            set
            {
                if (DeflectionPoint.IsNear(value))
                    return;
                Backup();
                ValleLia.Math.Point v1 = DeflectionPoint;
                // Translated through BasePoint like the other point setters. GetParameter,
                // SetParameter and CreateSearchPoints offer this point only while |Theta| is 90 or
                // less.
                ValleLia.Math.Point v = value - v1;
                ValleLia.Math.Point position = BasePoint + v;
                BasePoint = position;
            }
        }

        /// <summary>
        /// 中心位置(上面)を取得または設定します。
        /// </summary>
        public ValleLia.Math.Point CenterPointOfUpper
        { get => primitive.ShapeOfUpper.Center;
            set
            {
                if (CenterPointOfUpper.IsNear(value))
                    return;
                Backup();
                ValleLia.Math.Point v1 = CenterPointOfUpper;
                // Setting the upper centre translates the whole anchor by the difference; it does
                // not change the spacing between the faces.
                ValleLia.Math.Point v = value - v1;
                ValleLia.Math.Point position = BasePoint + v;
                BasePoint = position;
            }
        }
        /// <summary>
        /// 中心位置(下面)を取得または設定します。
        /// </summary>
        public ValleLia.Math.Point CenterPointOfLower
        { get => primitive.ShapeOfLower.Center;
            set
            {
                if (CenterPointOfLower.IsNear(value))
                    return;
                Backup();
                ValleLia.Math.Point v1 = CenterPointOfLower;
                // Moving the lower centre also goes through BasePoint, so with anchor 1 the shape
                // moves rigidly rather than the lower face alone.
                ValleLia.Math.Point v = value - v1;
                ValleLia.Math.Point position = BasePoint + v;
                BasePoint = position;
            }
        }

        /// <summary>
        /// 中心位置(上辺側)を取得します。
        /// </summary>
        public ValleLia.Math.Point CenterPointOfPassUpper
        { get => primitive.ShapeOfPassUpper.Center; }
        /// <summary>
        /// 中心位置(下辺側)を取得します。
        /// </summary>
        public ValleLia.Math.Point CenterPointOfPassLower
        { get => primitive.ShapeOfPassLower.Center; }

        /// <summary>
        /// 左位置(下面)を取得します。
        /// </summary>
        public ValleLia.Math.Point LeftPointOfLower
        { get
            {
                ValleLia.Math.Line edge = primitive.ShapeOfLower.get_EdgeLine(1);
                return edge.Middle;
            }
        }
        /// <summary>
        /// 右位置(下面)を取得します。
        /// </summary>
        public ValleLia.Math.Point RightPointOfLower
        { get
            {
                ValleLia.Math.Line edge = primitive.ShapeOfLower.get_EdgeLine(3);
                return edge.Middle;
            }
        }
        /// <summary>
        /// 下位置(下面)を取得します。
        /// </summary>
        public ValleLia.Math.Point BottomPointOfLower
        { get
            {
                ValleLia.Math.Line edge = primitive.ShapeOfLower.get_EdgeLine(2);
                return edge.Middle;
            }
        }
        /// <summary>
        /// 上位置(下面)を取得します。
        /// </summary>
        public ValleLia.Math.Point TopPointOfLower
        { get
            {
                ValleLia.Math.Line edge = primitive.ShapeOfLower.get_EdgeLine(0);
                return edge.Middle;
            }
        }

        /// <summary>
        /// 左位置(上面)を取得します。
        /// </summary>
        public ValleLia.Math.Point LeftPointOfUpper
        { get
            {
                // The upper-face side points use the same edge-line numbering, taken from
                // ShapeOfUpper; the matching trackers move along that rectangle's own vectors.
                ValleLia.Math.Line edge = primitive.ShapeOfUpper.get_EdgeLine(1);
                return edge.Middle;
            }
        }
        /// <summary>
        /// 右位置(上面)を取得します。
        /// </summary>
        public ValleLia.Math.Point RightPointOfUpper
        { get
            {
                ValleLia.Math.Line edge = primitive.ShapeOfUpper.get_EdgeLine(3);
                return edge.Middle;
            }
        }
        /// <summary>
        /// 下位置(上面)を取得します。
        /// </summary>
        public ValleLia.Math.Point BottomPointOfUpper
        { get
            {
                ValleLia.Math.Line edge = primitive.ShapeOfUpper.get_EdgeLine(2);
                return edge.Middle;
            }
        }
        /// <summary>
        /// 上位置(上面)を取得します。
        /// </summary>
        public ValleLia.Math.Point TopPointOfUpper
        { get
            {
                ValleLia.Math.Line edge = primitive.ShapeOfUpper.get_EdgeLine(0);
                return edge.Middle;
            }
        }

        /// <summary>
        /// 右上頂点位置(下面)を取得します。
        /// </summary>
        public ValleLia.Math.Point RightTopPointOfLower
        { get => primitive.ShapeOfLower.get_Edge(0); }
        /// <summary>
        /// 左上頂点位置(下面)を取得します。
        /// </summary>
        public ValleLia.Math.Point LeftTopPointOfLower
        { get => primitive.ShapeOfLower.get_Edge(1); }
        /// <summary>
        /// 左下頂点位置(下面)を取得します。
        /// </summary>
        public ValleLia.Math.Point LeftBottomPointOfLower
        { get => primitive.ShapeOfLower.get_Edge(2); }
        /// <summary>
        /// 右下頂点位置(下面)を取得します。
        /// </summary>
        public ValleLia.Math.Point RightBottomPointOfLower
        { get => primitive.ShapeOfLower.get_Edge(3); }
    
        /// <summary>
        /// 右上頂点位置(上面)を取得します。
        /// </summary>
        public ValleLia.Math.Point RightTopPointOfUpper
        { get => primitive.ShapeOfUpper.get_Edge(0); }
        /// <summary>
        /// 左上頂点位置(上面)を取得します。
        /// </summary>
        public ValleLia.Math.Point LeftTopPointOfUpper
        { get => primitive.ShapeOfUpper.get_Edge(1); }
        /// <summary>
        /// 左下頂点位置(上面)を取得します。
        /// </summary>
        public ValleLia.Math.Point LeftBottomPointOfUpper
        { get => primitive.ShapeOfUpper.get_Edge(2); }
        /// <summary>
        /// 右下頂点位置(上面)を取得します。
        /// </summary>
        public ValleLia.Math.Point RightBottomPointOfUpper
        { get => primitive.ShapeOfUpper.get_Edge(3); }

        /// <summary>
        /// 右上頂点位置(下辺側)を取得します。
        /// </summary>
        public ValleLia.Math.Point RightTopPointOfPassLower
        { get => primitive.ShapeOfPassLower.get_Edge(0); }
        /// <summary>
        /// 左上頂点位置(下辺側)を取得します。
        /// </summary>
        public ValleLia.Math.Point LeftTopPointOfPassLower
        { get => primitive.ShapeOfPassLower.get_Edge(1); }
        /// <summary>
        /// 左下頂点位置(下辺側)を取得します。
        /// </summary>
        public ValleLia.Math.Point LeftBottomPointOfPassLower
        { get => primitive.ShapeOfPassLower.get_Edge(2); }
        /// <summary>
        /// 右下頂点位置(下辺側)を取得します。
        /// </summary>
        public ValleLia.Math.Point RightBottomPointOfPassLower
        { get => primitive.ShapeOfPassLower.get_Edge(3); }
    
        /// <summary>
        /// 右上頂点位置(上辺側)を取得します。
        /// </summary>
        public ValleLia.Math.Point RightTopPointOfPassUpper
        { get => primitive.ShapeOfPassUpper.get_Edge(0); }
        /// <summary>
        /// 左上頂点位置(上辺側)を取得します。
        /// </summary>
        public ValleLia.Math.Point LeftTopPointOfPassUpper
        { get => primitive.ShapeOfPassUpper.get_Edge(1); }
        /// <summary>
        /// 左下頂点位置(上辺側)を取得します。
        /// </summary>
        public ValleLia.Math.Point LeftBottomPointOfPassUpper
        { get => primitive.ShapeOfPassUpper.get_Edge(2); }
        /// <summary>
        /// 右下頂点位置(上辺側)を取得します。
        /// </summary>
        public ValleLia.Math.Point RightBottomPointOfPassUpper
        { get => primitive.ShapeOfPassUpper.get_Edge(3); }

        /// <summary>
        /// 左下頂点位置(通過線底辺側)を取得します。
        /// </summary>
        public ValleLia.Math.Point LeftBottomPointOfPass
        { get
            {
                // All three rectangles are read fresh from the primitive on every call and nothing
                // is cached, so each of the four pass-corner getters redoes the full calculation
                // each time it is read.
                ValleLia.Math.Rectangle rectPassLower = primitive.ShapeOfPassLower;
                ValleLia.Math.Rectangle rectPassUpper = primitive.ShapeOfPassUpper;
                ValleLia.Math.Rectangle curve = primitive.ShapeOfBend;
                ValleLia.Math.Matrix matrix;
                {
                    ValleLia.Math.Point vector = Vector;
                    ValleLia.Math.Point yVector = YVector;
                    // The matrix comes from Matrix.ToPlane(YVector, Vector). The points
                    // transformed by it are only compared with each other through DistanceXY.
                    matrix = ValleLia.Math.Matrix.ToPlane(yVector, vector);
                }
                ValleLia.Math.Point v1 = curve.Left * matrix;
                ValleLia.Math.Point v = rectPassUpper.Left * matrix;
                ValleLia.Math.Point v4 = curve.Left * matrix;
                ValleLia.Math.Point v5 = rectPassLower.Left * matrix;
                // length is the distance from the bend's left point to the upper pass rectangle's
                // left point plus its distance to the lower pass rectangle's left point, and vv is
                // the lower share. For example, 30 and 10 give length 40 and vv 0.25. If both
                // distances are zero, the double division gives NaN rather than throwing.
                double length = v.DistanceXY(v4) + v5.DistanceXY(v1);
                ValleLia.Math.Point v6 = curve.Left * matrix;
                ValleLia.Math.Point v7 = rectPassLower.Left * matrix;
                double vv = v7.DistanceXY(v6) / length;
                ValleLia.Math.Point v2 = YVector;
                ValleLia.Math.Point v3 = rectPassLower.Bottom;
                // Interpolates from the lower pass rectangle's bottom towards the upper one's
                // bottom by vv, so vv 0.25 lands a quarter of the way across. Only the
                // Point.Valvavan value of that point with YVector is kept.
                ValleLia.Math.Point v8 = (rectPassUpper.Bottom - v3) * vv;
                double value = ValleLia.Math.Point.Valvavan(rectPassLower.Bottom + v8, v2);
                ValleLia.Math.Point v9 = Vector;
                double x2 = ValleLia.Math.Point.Valvavan(curve.Left, v9);
                ValleLia.Math.Point normal = Normal;
                double x1 = ValleLia.Math.Point.Valvavan(curve.Left, normal);
                ValleLia.Math.Point v13 = Normal * x1;
                ValleLia.Math.Point v11 = YVector * value;
                ValleLia.Math.Point v12 = Vector * x2;
                // The corner is rebuilt from three scalars: the bend rectangle's left point gives
                // the parts along Vector and Normal, and the interpolated point gives the part
                // along YVector.
                ValleLia.Math.Point position = v12 + v11 + v13;
                return position;
            }
        }
        /// <summary>
        /// 左上頂点位置(通過線頂辺側)を取得します。
        /// </summary>
        public ValleLia.Math.Point LeftTopPointOfPass
        { get
            {
                // Built the same way as LeftBottomPointOfPass, except that the interpolation runs
                // between the Top points of the two pass rectangles.
                ValleLia.Math.Rectangle rectPassLower = primitive.ShapeOfPassLower;
                ValleLia.Math.Rectangle rectPassUpper = primitive.ShapeOfPassUpper;
                ValleLia.Math.Rectangle curve = primitive.ShapeOfBend;
                ValleLia.Math.Matrix matrix;
                {
                    ValleLia.Math.Point vector = Vector;
                    ValleLia.Math.Point yVector = YVector;
                    matrix = ValleLia.Math.Matrix.ToPlane(yVector, vector);
                }
                ValleLia.Math.Point v1 = curve.Left * matrix;
                ValleLia.Math.Point v = rectPassUpper.Left * matrix;
                ValleLia.Math.Point v4 = curve.Left * matrix;
                ValleLia.Math.Point v5 = rectPassLower.Left * matrix;
                double length = v.DistanceXY(v4) + v5.DistanceXY(v1);
                ValleLia.Math.Point v6 = curve.Left * matrix;
                ValleLia.Math.Point v7 = rectPassLower.Left * matrix;
                double vv = v7.DistanceXY(v6) / length;
                ValleLia.Math.Point v2 = YVector;
                ValleLia.Math.Point v3 = rectPassLower.Top;
                ValleLia.Math.Point v8 = (rectPassUpper.Top - v3) * vv;
                double value = ValleLia.Math.Point.Valvavan(rectPassLower.Top + v8, v2);
                ValleLia.Math.Point v9 = Vector;
                double x2 = ValleLia.Math.Point.Valvavan(curve.Left, v9);
                ValleLia.Math.Point normal = Normal;
                double x1 = ValleLia.Math.Point.Valvavan(curve.Left, normal);
                ValleLia.Math.Point v13 = Normal * x1;
                ValleLia.Math.Point v11 = YVector * value;
                ValleLia.Math.Point v12 = Vector * x2;
                ValleLia.Math.Point position = v12 + v11 + v13;
                return position;
            }
        }
        /// <summary>
        /// 右下頂点位置(通過線底辺側)を取得します。
        /// </summary>
        public ValleLia.Math.Point RightBottomPointOfPass
        { get
            {
                // Mirror of LeftBottomPointOfPass: the Right points of the bend and pass
                // rectangles give the ratio and the parts along Vector and Normal.
                ValleLia.Math.Rectangle rectPassLower = primitive.ShapeOfPassLower;
                ValleLia.Math.Rectangle rectPassUpper = primitive.ShapeOfPassUpper;
                ValleLia.Math.Rectangle curve = primitive.ShapeOfBend;
                ValleLia.Math.Matrix matrix;
                {
                    ValleLia.Math.Point vector = Vector;
                    ValleLia.Math.Point yVector = YVector;
                    matrix = ValleLia.Math.Matrix.ToPlane(yVector, vector);
                }
                ValleLia.Math.Point v1 = curve.Right * matrix;
                ValleLia.Math.Point v = rectPassUpper.Right * matrix;
                ValleLia.Math.Point v4 = curve.Right * matrix;
                ValleLia.Math.Point v5 = rectPassLower.Right * matrix;
                double length = v.DistanceXY(v4) + v5.DistanceXY(v1);
                ValleLia.Math.Point v6 = curve.Right * matrix;
                ValleLia.Math.Point v7 = rectPassLower.Right * matrix;
                double vv = v7.DistanceXY(v6) / length;
                ValleLia.Math.Point v2 = YVector;
                ValleLia.Math.Point v3 = rectPassLower.Bottom;
                ValleLia.Math.Point v8 = (rectPassUpper.Bottom - v3) * vv;
                double value = ValleLia.Math.Point.Valvavan(rectPassLower.Bottom + v8, v2);
                ValleLia.Math.Point v9 = Vector;
                double x2 = ValleLia.Math.Point.Valvavan(curve.Right, v9);
                ValleLia.Math.Point normal = Normal;
                double x1 = ValleLia.Math.Point.Valvavan(curve.Right, normal);
                ValleLia.Math.Point v13 = Normal * x1;
                ValleLia.Math.Point v11 = YVector * value;
                ValleLia.Math.Point v12 = Vector * x2;
                ValleLia.Math.Point position = v12 + v11 + v13;
                return position;
            }
        }
        /// <summary>
        /// 右上頂点位置(通過線頂辺側)を取得します。
        /// </summary>
        public ValleLia.Math.Point RightTopPointOfPass
        { get
            {
                // Uses the Right points for the ratio and the Top points for the interpolation.
                // The names x1 and x2 are swapped compared with the other three getters, but each
                // is still multiplied by the axis it was computed against.
                ValleLia.Math.Rectangle rectPassLower = primitive.ShapeOfPassLower;
                ValleLia.Math.Rectangle rectPassUpper = primitive.ShapeOfPassUpper;
                ValleLia.Math.Rectangle curve = primitive.ShapeOfBend;
                ValleLia.Math.Matrix matrix;
                {
                    ValleLia.Math.Point vector = Vector;
                    ValleLia.Math.Point yVector = YVector;
                    matrix = ValleLia.Math.Matrix.ToPlane(yVector, vector);
                }
                ValleLia.Math.Point v1 = curve.Right * matrix;
                ValleLia.Math.Point v = rectPassUpper.Right * matrix;
                ValleLia.Math.Point v4 = curve.Right * matrix;
                ValleLia.Math.Point v5 = rectPassLower.Right * matrix;
                double length = v.DistanceXY(v4) + v5.DistanceXY(v1);
                ValleLia.Math.Point v6 = curve.Right * matrix;
                ValleLia.Math.Point v7 = rectPassLower.Right * matrix;
                double vv = v7.DistanceXY(v6) / length;
                ValleLia.Math.Point v2 = YVector;
                ValleLia.Math.Point v3 = rectPassLower.Top;
                ValleLia.Math.Point v8 = (rectPassUpper.Top - v3) * vv;
                double value = ValleLia.Math.Point.Valvavan(rectPassLower.Top + v8, v2);
                ValleLia.Math.Point v9 = Vector;
                double x1 = ValleLia.Math.Point.Valvavan(curve.Right, v9);
                ValleLia.Math.Point normal = Normal;
                double x2 = ValleLia.Math.Point.Valvavan(curve.Right, normal);
                ValleLia.Math.Point v13 = Normal * x2;
                ValleLia.Math.Point v11 = YVector * value;
                ValleLia.Math.Point v12 = Vector * x1;
                ValleLia.Math.Point position = v12 + v11 + v13;
                return position;
            }
        }

        /// <summary>
        /// 通過線中心から右下端線に平行な線上(上面)の指定位置の点を取得します。
        /// </summary>
        /// <param name="interpolater">通過線中心からの距離及び方向</param>
        /// <returns>位置</returns>
        public ValleLia.Math.Point get_OnLineTopOfUpper(double interpolater)
        {
            ValleLia.Math.Line line = primitive.ShapeOfUpper.get_EdgeLine(0);
            return line.Lerp(interpolater);
        }

        /// <summary>
        /// 通過線中心から右下端線に平行な線上(上面)の指定位置の点を取得します。
        /// </summary>
        /// <param name="interpolater">通過線中心からの距離及び方向</param>
        /// <returns>位置</returns>
        public ValleLia.Math.Point get_OnLineLeftOfUpper(double interpolater)
        {
            ValleLia.Math.Line line = primitive.ShapeOfUpper.get_EdgeLine(1);
            return line.Lerp(interpolater);
        }

        /// <summary>
        /// 通過線中心から右下端線に平行な線上(上面)の指定位置の点を取得します。
        /// </summary>
        /// <param name="interpolater">通過線中心からの距離及び方向</param>
        /// <returns>位置</returns>
        public ValleLia.Math.Point get_OnLineBottomOfUpper(double interpolater)
        {
            ValleLia.Math.Line line = primitive.ShapeOfUpper.get_EdgeLine(2);
            return line.Lerp(interpolater);
        }

        /// <summary>
        /// 通過線中心から右下端線に平行な線上(上面)の指定位置の点を取得します。
        /// </summary>
        /// <param name="interpolater">通過線中心からの距離及び方向</param>
        /// <returns>位置</returns>
        public ValleLia.Math.Point get_OnLineRightOfUpper(double interpolater)
        {
            ValleLia.Math.Line line = primitive.ShapeOfUpper.get_EdgeLine(3);
            return line.Lerp(interpolater);
        }

        /// <summary>
        /// 通過線中心から右下端線に平行な線上(下面)の指定位置の点を取得します。
        /// </summary>
        /// <param name="interpolater">通過線中心からの距離及び方向</param>
        /// <returns>位置</returns>
        public ValleLia.Math.Point get_OnLineTopOfLower(double interpolater)
        {
            ValleLia.Math.Line line = primitive.ShapeOfLower.get_EdgeLine(0);
            return line.Lerp(interpolater);
        }

        /// <summary>
        /// 通過線中心から右下端線に平行な線上(下面)の指定位置の点を取得します。
        /// </summary>
        /// <param name="interpolater">通過線中心からの距離及び方向</param>
        /// <returns>位置</returns>
        public ValleLia.Math.Point get_OnLineLeftOfLower(double interpolater)
        {
            ValleLia.Math.Line line = primitive.ShapeOfLower.get_EdgeLine(1);
            return line.Lerp(interpolater);
        }

        /// <summary>
        /// 通過線中心から右下端線に平行な線上(下面)の指定位置の点を取得します。
        /// </summary>
        /// <param name="interpolater">通過線中心からの距離及び方向</param>
        /// <returns>位置</returns>
        public ValleLia.Math.Point get_OnLineBottomOfLower(double interpolater)
        {
            ValleLia.Math.Line line = primitive.ShapeOfLower.get_EdgeLine(2);
            return line.Lerp(interpolater);
        }

        /// <summary>
        /// 通過線中心から右下端線に平行な線上(下面)の指定位置の点を取得します。
        /// </summary>
        /// <param name="interpolater">通過線中心からの距離及び方向</param>
        /// <returns>位置</returns>
        [System.Runtime.CompilerServices.IndexerName("OnLineRightOfLower")]
        public ValleLia.Math.Point this[double interpolater]
        { get
            {
                ValleLia.Math.Line line = primitive.ShapeOfLower.get_EdgeLine(3);
                return line.Lerp(interpolater);
            }
        }

        /// <summary>
        /// 図形位置点配列の取得
        /// </summary>
        /// <returns>図形位置点配列</returns>
        private ValleLia.Math.PointArray GetCubeVariousEdgePoints()
        {
            // The order is fixed and GetStretchType depends on it: indices 0-3 are lower-face
            // corners 0-3 (right top, left top, left bottom and right bottom, going by the corner
            // getters' names), and indices 4-7 are the same corners of the upper face.
            ValleLia.Math.PointArray edgePoints = new ValleLia.Math.PointArray();

            // 図形位置点作成
            for (int edgeNo = 0; edgeNo < 4; edgeNo++)
            {
                // 下面の頂点位置を取得
                ValleLia.Math.Point point = primitive.ShapeOfLower.get_Edge(edgeNo);
                edgePoints.Add(point);
            }
            // 図形位置点作成
            for (int edgeNo = 0; edgeNo < 4; edgeNo++)
            {
                // 上面の頂点位置を取得
                ValleLia.Math.Point point = primitive.ShapeOfUpper.get_Edge(edgeNo);
                edgePoints.Add(point);
            }
            return edgePoints;
        }

        /// <summary>
        /// 指示フラグから伸縮タイプを取得します。
        /// </summary>
        private Int32Collection GetStretchType(bool[] cornerFlag)
        {
            // Returns an empty collection when no stretch applies, for example when fewer than
            // eight flags arrive or all eight are set. Stretch then skips Backup and changes
            // nothing.
            Int32Collection stretchTypes = new Int32Collection();

            // 頂点位置を持たない場合は対象外とする
            if (cornerFlag.Length < 8) return stretchTypes;

            // 頂点フラグが全選択の場合は対象外とする
            if (cornerFlag[0] &&
                cornerFlag[1] &&
                cornerFlag[2] &&
                cornerFlag[3] &&
                cornerFlag[4] &&
                cornerFlag[5] &&
                cornerFlag[6] &&
                cornerFlag[7]) return stretchTypes;

            // 全体を選択している場合
            if (cornerFlag[0] &&
                cornerFlag[1] &&
                cornerFlag[2] &&
                cornerFlag[3])
            {
                // 上方向に伸縮
                stretchTypes.Add(4);
            }
            else if (cornerFlag[4] &&
                cornerFlag[5] &&
                cornerFlag[6] &&
                cornerFlag[7])
            {
                // 下方向に伸縮
                stretchTypes.Add(5);
            }
            // Width types 0 and 1 (lower corner pairs 1-2 and 0-3) are blocked only by type 5, and
            // types 2 and 3 (upper pairs 5-6 and 4-7) only by type 4. For example, flags 0-3 set
            // and 4-7 clear give 4, then 0 and 1, so the result is {4, 0, 1}.
            if (!stretchTypes.Contains(5))
            {
                if (cornerFlag[1] && cornerFlag[2])
                {
                    // 右方向に伸縮
                    stretchTypes.Add(0);
                }
                if (cornerFlag[0] && cornerFlag[3])
                {
                    // 左方向に伸縮
                    stretchTypes.Add(1);
                }
            }
            if (!stretchTypes.Contains(4))
            {
                if (cornerFlag[5] && cornerFlag[6])
                {
                    // 右方向に伸縮
                    stretchTypes.Add(2);
                }
                if (cornerFlag[4] && cornerFlag[7])
                {
                    // 左方向に伸縮
                    stretchTypes.Add(3);
                }
            }
            // Height types 6-9 are considered only when no width or whole-face type was found. For
            // example, flags 0, 1, 4 and 5 set give 6 from pair 0-1 and 8 from pair 4-5, and
            // CubeVariousStretch turns that pair into a single PlaneYVectorStretch.
            if (stretchTypes.Count == 0)
            {
                if (cornerFlag[0] && cornerFlag[1])
                {
                    // 下面上辺手前
                    // 下面上辺向こう
                    stretchTypes.Add(6);
                }
                else if (cornerFlag[6] && cornerFlag[7])
                {
                    // 上面下辺手前
                    // 上面下辺向こう
                    stretchTypes.Add(9);
                }

                if (cornerFlag[2] && cornerFlag[3])
                {
                    // 下面下辺手前
                    // 下面下辺向こう
                    stretchTypes.Add(7);
                }
                else if (cornerFlag[4] && cornerFlag[5])
                {
                    // 上面上辺手前
                    // 上面上辺向こう
                    stretchTypes.Add(8);
                }
            }
            // 高さ変更は上面と下面の両方のチェック対象外
            if (stretchTypes.Contains(6) && stretchTypes.Contains(7))
            {
                // 下面下辺
                stretchTypes.Remove(6);
                stretchTypes.Remove(7);
            }
            if (stretchTypes.Contains(8) && stretchTypes.Contains(9))
            {
                // 上面上辺
                stretchTypes.Remove(8);
                stretchTypes.Remove(9);
            }

            return stretchTypes;
        }

        /// <summary>
        /// 伸縮タイプに従って形状を伸縮します。
        /// </summary>
        private void CubeVariousStretch(StretchArg arg, ValleLia.Math.PointArray solid, Int32Collection stretchTypes)
        {
            // 底辺の厚み変更
            //  0:右方向に伸縮
            //  1:左方向に伸縮

            // 頂辺の厚み変更
            //  2:右方向に伸縮
            //  3:左方向に伸縮

            // 上方向に伸縮
            //  4:上方向に伸縮
            // 下方向に伸縮
            //  5:下方向に伸縮

            // 底辺の高さ変更
            //  6:下面上辺
            //  7:下面下辺
            // 頂辺の高さ変更
            //  8:上面上辺
            //  9:上面下辺

            // 偏差伸縮チェック
            bool planeFlag =
                (!stretchTypes.Contains(4) &&
                 !stretchTypes.Contains(5));

            // planeFlag is true only when neither whole-face type 4 nor 5 is present; in that case
            // the width helpers also change the face width, otherwise they only move the centre
            // and adjust the deflection. Types 6-9 have no case in this switch and are handled
            // after the loop.
            foreach (int stretchType in stretchTypes)
            {
                switch (stretchType)
                {
                    // The movement is taken along the lower face's vector through
                    // StretchArg.GetStretchValue and negated for type 0, so types 0 and 1 see
                    // opposite signs for the same drag.
                    case 0:
                    case 1:
                        {
                            // 底辺の厚み変更

                            // 下面の移動ベクトルの取得
                            ValleLia.Math.Point vector = primitive.ShapeOfLower.Vector;

                            // 伸縮移動量の取得
                            double movement = arg.GetStretchValue(vector);

                            // 変更方向を正とするため左方向の場合は逆転
                            if (stretchType == 0) movement = -movement;

                            // 下面の厚み変更
                            bool kept = LowerVectorStretch(stretchType, vector, movement, planeFlag);
                            // False means the helper called Delete. Returning at once stops any
                            // later stretch type from editing the deleted entity.
                            if (!kept) return;
                        }
                        break;
                    // Types 2 and 3 measure along the upper rectangle's own vector and negate for
                    // type 2, mirroring the lower-face pair.
                    case 2:
                    case 3:
                        {
                            // 頂辺の厚み変更

                            // 上面の移動ベクトルの取得
                            ValleLia.Math.Rectangle rect = primitive.ShapeOfUpper;
                            ValleLia.Math.Point vector = rect.Vector;

                            // 伸縮移動量の取得
                            double movement = arg.GetStretchValue(vector);

                            // 変更方向を正とするため左方向の場合は逆転
                            if (stretchType == 2) movement = -movement;

                            // 上面の厚み変更
                            bool kept2 = UpperVectorStretch(stretchType, vector, movement, planeFlag);
                            if (!kept2) return;
                        }
                        break;
                    case 4:
                    case 5:
                        {
                            // 直線部伸縮
                            ValleLia.Math.Point vector = new ValleLia.Math.Point();
                            // Type 4 measures along the reversed lower normal and type 5 along the
                            // upper normal, so the two ends are measured in opposite senses.
                            if (stretchType == 4)
                                vector = -primitive.ShapeOfLower.Normal;
                            else
                            {
                                ValleLia.Math.Rectangle rect = primitive.ShapeOfUpper;
                                vector = rect.Normal;
                            }

                            // 伸縮移動量の取得
                            double movement = arg.GetStretchValue(vector);

                            // 直線部の伸縮
                            bool kept3 = StraightStretch(stretchType, vector, movement);
                            if (!kept3) return;
                        }
                        break;
                }
            }

            // 平面補助線分のＹ方向を伸縮する
            if ((stretchTypes.Contains(6) && stretchTypes.Contains(8)) ||
                (stretchTypes.Contains(7) && stretchTypes.Contains(9)))
            {
                // Pairs 6+8 and 7+9 mean the matching edges of both faces were selected, so both
                // heights change together through PlaneYVectorStretch: forward for 6+8 and
                // reversed for 7+9.
                bool forward;
                if (stretchTypes.Contains(6) && stretchTypes.Contains(8))
                    forward = true;
                else
                    forward = false;

                // 正面方向伸縮
                _ = PlaneYVectorStretch(arg, forward);
            }
            else if (stretchTypes.Contains(6) || stretchTypes.Contains(7) ||
                     stretchTypes.Contains(8) || stretchTypes.Contains(9))
            {
                // A single height type uses the Y vector of its own face, and 7 and 9 are negated.
                // If several are present, the first of 6, 7, 8, 9 in that order is the one
                // applied.
                ValleLia.Math.Point vector = new ValleLia.Math.Point();

                // Ｙ方向ベクトルの取得
                if (stretchTypes.Contains(6) || stretchTypes.Contains(7))
                {
                    // 下面のＹ方向ベクトルの取得
                    vector = primitive.ShapeOfLower.YVector;
                }
                else
                {
                    // 上面のＹ方向ベクトルの取得
                    ValleLia.Math.Rectangle rect = primitive.ShapeOfUpper;
                    vector = rect.YVector;
                }

                // 伸縮移動量の取得
                double movement = arg.GetStretchValue(vector);

                // 変更方向を一致させるため方向を逆転
                if (stretchTypes.Contains(7) || stretchTypes.Contains(9))
                    movement = -movement;

                // 伸縮方向の選択
                int type = 0;
                if (stretchTypes.Contains(6))
                    type = 6;
                else if (stretchTypes.Contains(7))
                    type = 7;
                else if (stretchTypes.Contains(8))
                    type = 8;
                else if (stretchTypes.Contains(9))
                    type = 9;

                // 平面が対象の長方形のＹ方向を伸縮する
                _ = HeightYVectorStretch(type, vector, movement);
            }
        }

        /// <summary>
        /// 下面の厚み変更を行います。
        /// </summary>
        /// <param name="stretchType">伸縮タイプ</param>
        /// <param name="moveVector">伸縮移動量の取得</param>
        /// <param name="movement">伸縮移動量の取得</param>
        /// <param name="planeFlag">偏差伸縮チェック</param>
        /// <returns>図形位置点配列</returns>
        private bool LowerVectorStretch(int stretchType,
                                        ValleLia.Math.Point moveVector,
                                        double movement,
                                        bool planeFlag)
        {
            // 伸縮後下辺値
            double wol = WidthOfLower + movement;

            // In plane mode deletion is tested before clamping. Curve and triangle types are
            // deleted when the new lower width drops below 0.01 while the upper width is exactly
            // 0.01. Other types are deleted only for type 1, when the lower width equals twice
            // DeflectionOfUpper and the new width drops below 0.01.
            if (planeFlag)
            {
                // 平面扱いの場合は最初に伸縮範囲内で最小値判定を強制的に行う
                if (Type == Primitives.CubeVarious.TypeFlag.MultiCurve
                    || Type == Primitives.CubeVarious.TypeFlag.SingleCurve
                    || Type == Primitives.CubeVarious.TypeFlag.Triangle
                    || Type == Primitives.CubeVarious.TypeFlag.ParallelTriangle)
                {
                    // 多直線の場合上面／下面の横幅が0.01より小さくなったら削除
                    if (wol < 0.01 &&
                        WidthOfUpper == 0.01)
                    {
                        Delete();
                        return false;
                    }
                }
                else
                {
                    // 多直線以外の場合上面／下面の横幅が0.01より小さくなったら削除、
                    // 底辺を変更する場合両辺の移動分の中心より対称に変更する必要有
                    if (stretchType == 1)
                    {
                        double deflection2 = DeflectionOfUpper * 2;
                        if (ValleLia.Math.Calc.IsNearValue(WidthOfLower, deflection2) && wol < 0.01)
                        {
                            Delete();
                            return false;
                        }
                    }
                }
                // wol is replaced by Calc.GetAboveMinimumValue applied to the current width and
                // the movement, so the plain sum computed above only served the deletion test.
                wol = ValleLia.Math.Calc.GetAboveMinimumValue(false, WidthOfLower, movement);
            }

            // 傾き角度(ラジアン値)
            double t = ValleLia.Math.Angle.ToRadian(Theta);
            // 移動ベクトルによる増加比率
            double tt = System.Math.Tan(t) * System.Math.Cos(t);
            // 移動量
            double vWidth = (wol - WidthOfLower) * 0.5 * tt;
            // tt is tan(t)·cos(t), which equals sin(t) wherever cos(t) is non-zero, and vWidth is
            // half the width change times tt. For example, Theta 30 gives tt 0.5, and widening
            // from 100 to 120 gives 20 × 0.5 × 0.5 = 5, which is added for type 1 and subtracted
            // otherwise.
            double value2 = DeflectionOfUpper;
            if (stretchType == 1)
                value2 = value2 + vWidth;
            else
                value2 = value2 - vWidth;

            if (planeFlag)
            {
                // 偏差の最小値判定
                if (wol > (value2 * 2))
                {
                    // Reached when the new width would exceed twice the deflection. Width and
                    // deflection are then solved together so that the deflection ends at exactly
                    // half the width. For example, width 100, DeflectionOfUpper 60, tt 0.5, type 0
                    // and a clamped width of 140 give (50 − 60) / 1.5 = −6.667, so wol = 113.333
                    // and value2 = 56.667.
                    if (stretchType == 1)
                    {
                        double v143 = WidthOfLower * 0.5;
                        double v142 = (v143 - DeflectionOfUpper) / (tt - 1);
                        wol = WidthOfLower + (v142 * 2);
                    }
                    else
                    {
                        double v147 = WidthOfLower * 0.5;
                        double v146 = (v147 - DeflectionOfUpper) / (tt + 1);
                        wol = WidthOfLower - (v146 * 2);
                    }
                    value2 = wol * 0.5;
                }

                // 指定位置に伸縮させるには中央位置からの
                // 移動値に変更する必要が有る
                if (stretchType == 1)
                {
                    // The centre moves by half the width change along Vector, backwards for type 1
                    // and forwards otherwise, which with a width centred on ShapeOfLower.Center
                    // leaves the unselected side in place. For example, widening from 100 to
                    // 113.333 with type 0 moves the centre by −6.667 along Vector.
                    ValleLia.Math.Point v145 = Vector * ((WidthOfLower - wol) * 0.5);
                    primitive.ShapeOfLower.Center -= v145;
                }
                else
                {
                    ValleLia.Math.Point v123 = Vector * ((WidthOfLower - wol) * 0.5);
                    primitive.ShapeOfLower.Center += v123;
                }

                // Both values are rounded only after all the arithmetic is done, and they are
                // written straight to the primitive, which skips the property setters' Backup and
                // re-anchoring.
                value2 = ValleLia.Math.Calc.Round(value2);
                wol = ValleLia.Math.Calc.Round(wol);
                primitive.DeflectionOfUpper = value2;
                primitive.ShapeOfLower.Width = wol;
            }
            else
            {
                // ベクトルが内側に出来上がる場合は厚みが作れず
                // 内側に曲がってしまうので下辺長の半分の値以上にならない様
                // 値を制御する必要が有る
                double vCenter = (WidthOfLower - wol) * 0.5;
                // Without plane mode the width is left unchanged; only the centre and
                // DeflectionOfUpper move. If the new deflection would fall below half the lower
                // width, it is pinned to that half, and the centre shift is taken from the old
                // deflection's excess over that half.
                if (value2 < WidthOfLower * 0.5)
                {
                    if (stretchType == 1)
                    {
                        vCenter = DeflectionOfUpper - WidthOfLower * 0.5;
                    }
                    else
                    {
                        vCenter = -(DeflectionOfUpper - WidthOfLower * 0.5);
                    }
                    value2 = WidthOfLower * 0.5;
                }

                ValleLia.Math.Point v1 = Vector * vCenter;
                if (stretchType == 1) v1 = -v1;
                // The offset is rounded before it is added, in the same way as the stored values.
                v1.Round();
                primitive.ShapeOfLower.Center += v1;

                value2 = ValleLia.Math.Calc.Round(value2);
                primitive.DeflectionOfUpper = value2;
            }
            return true;
        }

        /// <summary>
        /// 上面の厚み変更を行います。
        /// </summary>
        /// <param name="stretchType">伸縮タイプ</param>
        /// <param name="moveVector">伸縮移動量の取得</param>
        /// <param name="movement">伸縮移動量の取得</param>
        /// <param name="planeFlag">偏差伸縮チェック</param>
        /// <returns>図形位置点配列</returns>
        private bool UpperVectorStretch(int stretchType,
                                        ValleLia.Math.Point moveVector,
                                        double movement,
                                        bool planeFlag)
        {
            // Mirror of LowerVectorStretch for the upper face. It changes WidthOfUpper and
            // DeflectionOfLower, uses types 2 and 3, and tests the lower width in the curve-type
            // deletion check.
            double wou = WidthOfUpper + movement;

            if (planeFlag)
            {
                // 平面扱いの場合は最初に伸縮範囲内で最小値判定を強制的に行う
                if (Type == Primitives.CubeVarious.TypeFlag.MultiCurve
                    || Type == Primitives.CubeVarious.TypeFlag.SingleCurve
                    || Type == Primitives.CubeVarious.TypeFlag.Triangle
                    || Type == Primitives.CubeVarious.TypeFlag.ParallelTriangle)
                {
                    // 多直線の場合上面／下面の横幅が0.01より小さくなったら削除
                    if (wou < 0.01 &&
                        WidthOfLower == 0.01)
                    {
                        Delete();
                        return false;
                    }
                }
                else
                {
                    // 多直線以外の場合上面／下面の横幅が0.01より小さくなったら削除、
                    // 頂辺を変更する場合両辺の移動分の中心より対称に変更する必要有
                    if (stretchType == 3)
                    {
                        double deflection2 = DeflectionOfLower * 2;
                        if (ValleLia.Math.Calc.IsNearValue(WidthOfUpper, deflection2) && wou < 0.01)
                        {
                            Delete();
                            return false;
                        }
                    }
                }
                wou = ValleLia.Math.Calc.GetAboveMinimumValue(false, WidthOfUpper, movement);
            }

            // 傾き角度(ラジアン値)
            double t = ValleLia.Math.Angle.ToRadian(Theta);
            // 移動ベクトルによる増加比率
            double tt = System.Math.Tan(t) * System.Math.Cos(t);
            // 移動量
            double vWidth = (wou - WidthOfUpper) * 0.5 * tt;
            // Same tt factor as the lower version. For example, Theta 30 and an upper width going
            // from 80 to 100 give 20 × 0.5 × 0.5 = 5, added to DeflectionOfLower for type 3.
            double value = DeflectionOfLower;
            if (stretchType == 3)
                value = value + vWidth;
            else
                value = value - vWidth;

            if (planeFlag)
            {
                // 偏差の最小値判定
                if (wou > (value * 2))
                {
                    // When the width would pass twice the deflection, width and deflection are
                    // solved together, so that DeflectionOfLower ends at half the new upper width.
                    if (stretchType == 3)
                    {
                        double v235 = WidthOfUpper * 0.5;
                        double v234 = (v235 - DeflectionOfLower) / (tt - 1);
                        wou = WidthOfUpper + (v234 * 2);
                    }
                    else
                    {
                        double v239 = WidthOfUpper * 0.5;
                        double v238 = (v239 - DeflectionOfLower) / (tt + 1);
                        wou = WidthOfUpper - (v238 * 2);
                    }
                    value = wou * 0.5;
                }

                // 指定位置に伸縮させるには中央位置からの
                // 移動値に変更する必要が有る
                if (stretchType == 3)
                {
                    // The upper face is not positioned on its own. Its half-width change is
                    // applied to ShapeOfLower.Center along the upper rectangle's vector, plus a
                    // correction along Normal scaled by sin(Theta), with opposite signs for type 3
                    // and type 2.
                    ValleLia.Math.Rectangle rectUpper = primitive.ShapeOfUpper;
                    double v1 = (WidthOfUpper - wou) * 0.5;
                    ValleLia.Math.Point v = rectUpper.Vector * v1;
                    primitive.ShapeOfLower.Center -= v;
                    ValleLia.Math.Point v2 = Normal
                        * ((WidthOfUpper - wou) * 0.5)
                        * System.Math.Sin(t);
                    primitive.ShapeOfLower.Center += v2;
                }
                else
                {
                    ValleLia.Math.Rectangle rectUpper = primitive.ShapeOfUpper;
                    double v = (WidthOfUpper - wou) * 0.5;
                    ValleLia.Math.Point v1 = rectUpper.Vector * v;
                    primitive.ShapeOfLower.Center += v1;
                    ValleLia.Math.Point v2 = Normal
                        * ((WidthOfUpper - wou) * 0.5)
                        * System.Math.Sin(t);
                    primitive.ShapeOfLower.Center -= v2;
                }

                // Rounded and written straight to the primitive, like the lower-face version.
                value = ValleLia.Math.Calc.Round(value);
                wou = ValleLia.Math.Calc.Round(wou);
                primitive.DeflectionOfLower = value;
                primitive.WidthOfUpper = wou;
            }
            else
            {
                // ベクトルが内側に出来上がる場合は厚みが作れず
                // 内側に曲がってしまうので上辺長の半分の値以上にならない様
                // 値を制御する必要が有る
                double vCenter = (WidthOfUpper - wou) * 0.5;
                if (value < WidthOfUpper * 0.5)
                {
                    if (stretchType == 3)
                    {
                        vCenter = DeflectionOfUpper - WidthOfLower * 0.5;
                    }
                    else
                    {
                        vCenter = -(DeflectionOfUpper - WidthOfLower * 0.5);
                    }
                    value = WidthOfUpper * 0.5;
                }

                // Builds the same two-part offset (along the upper vector, then along Normal times
                // sin(Theta)) in a separate vector, rounds it and adds it to the centre once.
                ValleLia.Math.Point v1 = ValleLia.Math.Point.Empty;
                if (stretchType == 3)
                {
                    ValleLia.Math.Rectangle rectUpper = primitive.ShapeOfUpper;
                    ValleLia.Math.Point v = rectUpper.Vector * vCenter;
                    v1 -= v;
                    ValleLia.Math.Point v2 = Normal
                        * vCenter
                        * System.Math.Sin(t);
                    v1 += v2;
                }
                else
                {
                    ValleLia.Math.Rectangle rectUpper = primitive.ShapeOfUpper;
                    ValleLia.Math.Point v = rectUpper.Vector * vCenter;
                    v1 += v;
                    ValleLia.Math.Point v2 = Normal
                        * vCenter
                        * System.Math.Sin(t);
                    v1 -= v2;
                }
                v1.Round();
                primitive.ShapeOfLower.Center += v1;

                value = ValleLia.Math.Calc.Round(value);
                primitive.DeflectionOfLower = value;
            }
            return true;
        }

        /// <summary>
        /// 直線部伸縮を行います。
        /// </summary>
        /// <param name="stretchType">伸縮タイプ</param>
        /// <param name="moveVector">伸縮方向</param>
        /// <param name="movement">伸縮量</param>
        private bool StraightStretch(int stretchType,
                                     ValleLia.Math.Point moveVector,
                                     double movement)
        {
            // A near-zero movement changes nothing but still returns true, so CubeVariousStretch
            // carries on with the remaining types.
            if (!ValleLia.Math.Calc.IsNearZero(movement))
            {
                if (stretchType == 4)
                {
                    double sod = ValleLia.Math.Calc.GetAboveMinimumValue(true, StraightOfLower, movement);
                    // For type 4 the lower-face centre moves by the gain in StraightOfLower along
                    // moveVector, which is the reversed lower normal; for example, going from 30
                    // to 50 moves it 20 that way. For type 5 only StraightOfUpper changes. The
                    // straight lengths pass true to GetAboveMinimumValue where the widths pass
                    // false.
                    ValleLia.Math.Point v = moveVector * (sod - StraightOfLower);
                    v.Round();
                    primitive.ShapeOfLower.Center += v;
                    sod = ValleLia.Math.Calc.Round(sod);
                    primitive.StraightOfLower = sod;
                }
                else
                {
                    double sod = ValleLia.Math.Calc.GetAboveMinimumValue(true, StraightOfUpper, movement);
                    sod = ValleLia.Math.Calc.Round(sod);
                    primitive.StraightOfUpper = sod;
                }
            }
            return true;
        }

        /// <summary>
        /// 長方形のＹ方向を伸縮する
        /// </summary>
        /// <param name="stretchType">伸縮タイプ</param>
        /// <param name="moveVector">伸縮方向</param>
        /// <param name="movement">伸縮量</param>
        private bool HeightYVectorStretch(int stretchType,
                                          ValleLia.Math.Point moveVector,
                                          double movement)
        {
            // 各形状のＹ方向値
            double a = (stretchType == 6 || stretchType == 7) ? HeightOfLower : HeightOfUpper;

            // 伸縮Ｙ方向値
            double value = a + movement;

            // A face is deleted when its new height drops below 0.01 while the other face's height
            // is exactly 0.01. The test uses the raw sum, before clamping.
            if (stretchType == 6 || stretchType == 7)
            {
                // 上面の最小値判定
                if (value < 0.01 && HeightOfUpper == 0.01)
                {
                    Delete();
                    return false;
                }
            }
            else
            {
                // 下面の最小値判定
                if (value < 0.01 && HeightOfLower == 0.01)
                {
                    Delete();
                    return false;
                }
            }

            // 伸縮移動量の最小判定
            value = ValleLia.Math.Calc.GetAboveMinimumValue(false, a, movement);

            // 伸縮による移動量を中心基準に値変更する必要が有る
            ValleLia.Math.Point v = moveVector * ((a - value) * 0.5);
            // Half the height change moves the lower-face centre: it is subtracted for types 6 and
            // 8 and added for 7 and 9. For example, a clamped height of 120 from 100 gives −10
            // along moveVector, so for type 6 the centre moves +10.
            v.Round();
            if (stretchType == 6 || stretchType == 8)
                primitive.ShapeOfLower.Center -= v;
            else
                primitive.ShapeOfLower.Center += v;

            value = ValleLia.Math.Calc.Round(value);
            // Types 6 and 7 store into the lower rectangle's height, and types 8 and 9 into
            // HeightOfUpper.
            if (stretchType == 6 || stretchType == 7)
                primitive.ShapeOfLower.Height = value;
            else
                primitive.HeightOfUpper = value;
            return true;
        }

        /// <summary>
        /// 平面補助線分のＹ方向を伸縮する
        /// </summary>
        /// <param name="direct">伸縮方向が上面方向の場合は真(Ｔｒｕｅ)、
        /// 下面方向の場合は偽(Ｆａｌｓｅ)</param>
        private bool PlaneYVectorStretch(StretchArg arg, bool direct)
        {
            ValleLia.Math.Point vector = primitive.ShapeOfLower.YVector;

            // 下面方向の場合は方向を逆転
            if (!direct) vector = -vector;

            // 伸縮量の取得
            double movement = arg.GetStretchValue(vector);

            // 各形状のＹ方向値
            double lower = HeightOfLower + movement;
            double upper = HeightOfUpper + movement;
            // Delete happens only when both new heights fall below 0.01; a single face going below
            // that is left to the clamping step.
            if (lower < 0.01 && upper < 0.01)
            {
                Delete();
                return false;
            }

            // 伸縮移動量の最小判定
            lower = ValleLia.Math.Calc.GetAboveMinimumValue(false, HeightOfLower, movement);
            upper = ValleLia.Math.Calc.GetAboveMinimumValue(false, HeightOfUpper, movement);

            // 伸縮による移動量を中心基準に値変更する必要が有る
            ValleLia.Math.Point x = vector * ((lower - HeightOfLower) * 0.5);
            // Each face contributes half of its own height change, and half of each of those is
            // added, so the centre moves by their average. For example, 100 to 120 and 80 to 100
            // give x and y of 10 each, and the centre moves 5 + 5 = 10 along vector.
            ValleLia.Math.Point y = vector * ((upper - HeightOfUpper) * 0.5);

            primitive.ShapeOfLower.Center += x / 2;
            primitive.ShapeOfLower.Center += y / 2;
            primitive.ShapeOfLower.Center.Round();

            lower = ValleLia.Math.Calc.Round(lower);
            upper = ValleLia.Math.Calc.Round(upper);
            // Both heights are stored rounded, straight into the primitive.
            primitive.ShapeOfLower.Height = lower;
            primitive.HeightOfUpper = upper;
            return true;
        }

        // ------------------------------------------------------
        // オーバーライドメソッド
        // ------------------------------------------------------
        /// <summary>
        /// ＣＡＤデータの名称を表す値を取得します。
        /// </summary>
        public override string EntityType => "General.CubeVarious.CubeVarious"; //◆<===エンティティー名
        /// <summary>
        /// エンティティの複製を作成します。
        /// </summary>
        /// <returns>複製エンティティ</returns>
        public override DbEntity Clone()
        {
            // A fresh entity is filled through Copy, so a clone carries exactly what Copy
            // transfers.
            CubeVarious rc = new CubeVarious();
            rc.Copy(this);
            return rc;
        }
        /// <summary>
        /// 指定したＣＡＤデータのオブジェクトの内容を自身にコピーします。
        /// </summary>
        /// <param name="sourceEntity">設定元エンティティ</param>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            // Only a CubeVarious source passes on its primitive and anchor ID; any other entity
            // type copies just the base-class data. primitive.Copy fills this entity's own
            // primitive instance.
            if (sourceEntity is CubeVarious ent)
            {
                primitive.Copy(ent.primitive);
                arrangeBaseID = ent.arrangeBaseID;
            }
        }
        /// <summary>
        /// ディクショナリーリーダからデータを取得します。
        /// </summary>
        /// <param name="reader">ディクショナリーリーダ</param>
        public override void Read(DictionaryReader reader)
        {
            // value starts as null, and whatever ReadString leaves in it is assigned to the
            // inherited baseFloor field, before base.Read runs.
            string? value = null;
            reader.ReadString("BaseFloorName", ref value);
            baseFloor = value;

            base.Read(reader);
            // The primitive reads its keys with an empty prefix, followed by ArrangeBaseID. Write
            // uses the same keys and the same empty prefix, though it writes BaseFloorName after
            // the primitive.
            primitive.Read(reader, "");
            reader.ReadInt32("ArrangeBaseID", ref arrangeBaseID);
        }
        /// <summary>
        /// ディクショナリーライタに、自身が保持する情報を書き込みます。
        /// </summary>
        /// <param name="writer">ディクショナリーライタ</param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            primitive.Write(writer, "");
            writer.WriteString("BaseFloorName", baseFloor);
            writer.WriteInt32("ArrangeBaseID", arrangeBaseID);
        }
        /// <summary>
        /// データベースコマンド、画面モード、図面コマンドからパラメータを取得するときに、
        /// ＣＡＤデータのオブジェクトから呼び出されます。
        /// </summary>
        /// <param name="name">取得元のパラメータ名</param>
        /// <param name="value">取得したパラメータ値</param>
        /// <returns>インスタンス生成成功時は真(Ｔｒｕｅ)、失敗時は偽(Ｆａｌｓｅ)</returns>
        public override bool GetParameter(string name, ref string value)
        {
            // The base class answers first; only names it does not handle reach the CubeVarious
            // list below.
            if (base.GetParameter(name, ref value)) return true;

            // GetParameterName reduces the incoming name before the comparisons, and the original
            // name is kept for reading a number in brackets further down. SetParameter, by
            // contrast, compares the raw name.
            string prmName = Math.StringConvert.GetParameterName(name);
            if (prmName == "Normal")
                value = Normal.ToString();
            else if (prmName == "Vector")
                value = Vector.ToString();
            else if (prmName == "YVector")
                value = YVector.ToString();
            else if (prmName == "WidthOfLower")
                value = Calc.RoundEntity(WidthOfLower).ToString();
            else if (prmName == "HeightOfLower")
                value = Calc.RoundEntity(HeightOfLower).ToString();
            else if (prmName == "WidthOfUpper")
                value = Calc.RoundEntity(WidthOfUpper).ToString();
            else if (prmName == "HeightOfUpper")
                value = Calc.RoundEntity(HeightOfUpper).ToString();
            else if (prmName == "Theta")
                value = Calc.RoundEntity(Theta).ToString();
            else if (prmName == "DeflectionOfUpper")
                value = Calc.RoundEntity(DeflectionOfUpper).ToString();
            else if (prmName == "DeflectionOfLower")
                value = Calc.RoundEntity(DeflectionOfLower).ToString();
            else if (prmName == "OffsetOfYVector")
                value = Calc.RoundEntity(OffsetOfYVector).ToString();
            else if (prmName == "StraightOfUpper")
                value = Calc.RoundEntity(StraightOfUpper).ToString();
            else if (prmName == "StraightOfLower")
                value = Calc.RoundEntity(StraightOfLower).ToString();
            else if (prmName == "VariousType")
            {
                // Enum values are returned as member names, the form SetParameter converts back
                // with ToEnum. Dimensions above are passed through RoundEntity before formatting.
                short i = (short)Type;
                value = ((Primitives.CubeVarious.TypeFlag)i).ToString();
            }
            else if (prmName == "CurveRadiusOfInside")
                value = Calc.RoundEntity(CurveRadiusOfInside).ToString();
            else if (prmName == "CurveRadiusOfOutside")
                value = Calc.RoundEntity(CurveRadiusOfOutside).ToString();
            else if (prmName == "PenColor")
                value = PenColor.ToString();
            else if (prmName == "PenWidth")
                value = PenWidth.ToString();
            else if (prmName == "PenPattern")
                value = PenPattern.ToString();
            else if (prmName == "HatchStyleType")
                value = HatchStyleType.ToString();
            else if (prmName == "HatchPitch")
                value = HatchPitch.ToString();
            else if (prmName == "HatchWidth")
                value = HatchWidth.ToString();
            else if (prmName == "Paint")
            {
                // Paint is returned by name like Type, so it parses back through SetParameter's
                // ToEnum branch.
                int i = (int)Paint;
                value = ((PaintFlags)i).ToString();
            }
            else if (prmName == "CGColor")
                value = CGColor.ToString();
            else if (prmName == "HideShapeOfUpper")
                value = HideShapeOfUpper.ToString();
            else if (prmName == "HideShapeOfLower")
                value = HideShapeOfLower.ToString();
            else if (prmName == "ArrangeBaseOfVarious")
                value = ArrangeBaseID.ToString();
            else if (prmName == "FocusPoint")
                value = FocusPoint.ToString();
            else if (prmName == "BasePoint")
                value = BasePoint.ToString();
            else if (prmName == "CenterPoint" && System.Math.Abs(Theta) >= 5)
                value = CenterPoint.ToString();
            else if (prmName == "DeflectionPoint" && System.Math.Abs(Theta) <= 90)
                value = DeflectionPoint.ToString();
            else if (prmName == "CenterPointOfLower")
                value = CenterPointOfLower.ToString();
            else if (prmName == "RightTopPointOfLower")
                value = RightTopPointOfLower.ToString();
            else if (prmName == "LeftTopPointOfLower")
                value = LeftTopPointOfLower.ToString();
            else if (prmName == "LeftBottomPointOfLower")
                value = LeftBottomPointOfLower.ToString();
            else if (prmName == "RightBottomPointOfLower")
                value = RightBottomPointOfLower.ToString();
            else if (prmName == "CenterPointOfUpper")
                value = CenterPointOfUpper.ToString();
            else if (prmName == "RightTopPointOfUpper")
                value = RightTopPointOfUpper.ToString();
            else if (prmName == "LeftTopPointOfUpper")
                value = LeftTopPointOfUpper.ToString();
            else if (prmName == "LeftBottomPointOfUpper")
                value = LeftBottomPointOfUpper.ToString();
            else if (prmName == "RightBottomPointOfUpper")
                value = RightBottomPointOfUpper.ToString();
            else if (prmName == "CenterPointOfPassLower")
                value = CenterPointOfPassLower.ToString();
            else if (prmName == "RightTopPointOfPassLower")
                value = RightTopPointOfPassLower.ToString();
            else if (prmName == "LeftTopPointOfPassLower")
                value = LeftTopPointOfPassLower.ToString();
            else if (prmName == "LeftBottomPointOfPassLower")
                value = LeftBottomPointOfPassLower.ToString();
            else if (prmName == "RightBottomPointOfPassLower")
                value = RightBottomPointOfPassLower.ToString();
            else if (prmName == "CenterPointOfPassUpper")
                value = CenterPointOfPassUpper.ToString();
            else if (prmName == "RightTopPointOfPassUpper")
                value = RightTopPointOfPassUpper.ToString();
            else if (prmName == "LeftTopPointOfPassUpper")
                value = LeftTopPointOfPassUpper.ToString();
            else if (prmName == "LeftBottomPointOfPassUpper")
                value = LeftBottomPointOfPassUpper.ToString();
            else if (prmName == "RightBottomPointOfPassUpper")
                value = RightBottomPointOfPassUpper.ToString();
            else if (prmName == "LeftBottomPointOfPass")
                value = LeftBottomPointOfPass.ToString();
            else if (prmName == "LeftTopPointOfPass")
                value = LeftTopPointOfPass.ToString();
            else if (prmName == "RightBottomPointOfPass")
                value = RightBottomPointOfPass.ToString();
            else if (prmName == "RightTopPointOfPass")
                value = RightTopPointOfPass.ToString();
            else
            {
                // Names not matched above are tried as OnLine parameters, whose fraction comes
                // from the brackets in the original name, with 0 as the default. CenterPoint with
                // |Theta| below 5 and DeflectionPoint with |Theta| above 90 also end up here and
                // return false.
                double percent = Math.StringConvert.GetParameterBracketToDouble(name, 0);

                if (prmName == "OnLineBottomOfLower")
                    value = get_OnLineBottomOfLower(percent).ToString();
                else if (prmName == "OnLineLeftOfLower")
                    value = get_OnLineLeftOfLower(percent).ToString();
                else if (prmName == "OnLineRightOfLower")
                    value = this[percent].ToString();
                else if (prmName == "OnLineTopOfLower")
                    value = get_OnLineTopOfLower(percent).ToString();
                else if (prmName == "OnLineBottomOfUpper")
                    value = get_OnLineBottomOfUpper(percent).ToString();
                else if (prmName == "OnLineLeftOfUpper")
                    value = get_OnLineLeftOfUpper(percent).ToString();
                else if (prmName == "OnLineRightOfUpper")
                    value = get_OnLineRightOfUpper(percent).ToString();
                else if (prmName == "OnLineTopOfUpper")
                    value = get_OnLineTopOfUpper(percent).ToString();
                else
                    return false;
            }
            // True means value was set. On false, value is left exactly as the caller passed it.
            return true;
        }
        /// <summary>
        /// データベースコマンド、画面モード、図面コマンドからパラメータを設定するときに、
        /// ＣＡＤデータのオブジェクトから呼び出されます。
        /// </summary>
        /// <param name="name">設定先のパラメータ名</param>
        /// <param name="value">設定するパラメータ値</param>
        /// <returns>パラメータ名が見つかった場合は真 (True)、見つからない場合は偽(False)を表す値</returns>
        public override bool SetParameter(string name, string value)
        {
            // Every branch assigns through the public property, so rounding, change checks, Backup
            // and the dimension setters' re-anchoring apply to string input as well.
            if (base.SetParameter(name, value)) return true;
            if (name == "WidthOfLower")
            {
                WidthOfLower = Math.StringConvert.ToDouble(value);
            }
            else if (name == "HeightOfLower")
            {
                HeightOfLower = Math.StringConvert.ToDouble(value);
            }
            else if (name == "WidthOfUpper")
            {
                WidthOfUpper = Math.StringConvert.ToDouble(value);
            }
            else if (name == "HeightOfUpper")
            {
                HeightOfUpper = Math.StringConvert.ToDouble(value);
            }
            else if (name == "Theta")
            {
                Theta = Math.StringConvert.ToDouble(value);
            }
            else if (name == "DeflectionOfUpper")
            {
                DeflectionOfUpper = Math.StringConvert.ToDouble(value);
            }
            else if (name == "DeflectionOfLower")
            {
                DeflectionOfLower = Math.StringConvert.ToDouble(value);
            }
            else if (name == "OffsetOfYVector")
            {
                OffsetOfYVector = Math.StringConvert.ToDouble(value);
            }
            else if (name == "StraightOfUpper")
            {
                StraightOfUpper = Math.StringConvert.ToDouble(value);
            }
            else if (name == "StraightOfLower")
            {
                StraightOfLower = Math.StringConvert.ToDouble(value);
            }
            else if (name == "VariousType")
            {
                // StringConvert.ToEnum parses the name and the result is cast back, reversing the
                // member name that GetParameter produces.
                Type = (Primitives.CubeVarious.TypeFlag)
                    Math.StringConvert.ToEnum<Primitives.CubeVarious.TypeFlag>(value);
            }
            else if (name == "CurveRadiusOfInside")
            {
                CurveRadiusOfInside = Math.StringConvert.ToDouble(value);
            }
            else if (name == "CurveRadiusOfOutside")
            {
                CurveRadiusOfOutside = Math.StringConvert.ToDouble(value);
            }
            else if (name == "PenColor")
            {
                PenColor = Math.StringConvert.ToInt16(value);
            }
            else if (name == "PenWidth")
            {
                PenWidth = Math.StringConvert.ToInt16(value);
            }
            else if (name == "PenPattern")
            {
                PenPattern = Math.StringConvert.ToInt16(value);
            }
            else if (name == "HatchStyleType")
            {
                HatchStyleType = Math.StringConvert.ToInt16(value);
            }
            else if (name == "HatchPitch")
            {
                HatchPitch = Math.StringConvert.ToSingle(value);
            }
            else if (name == "HatchWidth")
            {
                HatchWidth = Math.StringConvert.ToInt16(value);
            }
            else if (name == "Paint")
            {
                Paint = (PaintFlags)Math.StringConvert.ToEnum<PaintFlags>(value);
            }
            else if (name == "CGColor")
            {
                CGColor = Math.StringConvert.ToUInt32(value);
            }
            else if (name == "HideShapeOfUpper")
            {
                HideShapeOfUpper = Math.StringConvert.ToBoolean(value);
            }
            else if (name == "HideShapeOfLower")
            {
                HideShapeOfLower = Math.StringConvert.ToBoolean(value);
            }
            else if (name == "ArrangeBaseOfVarious")
            {
                ArrangeBaseID = Math.StringConvert.ToInt32(value);
            }
            else if (name == "BasePoint")
            {
                ValleLia.Math.Point v = ValleLia.Math.Point.Parse(value);
                // Point parameters are parsed with Point.Parse and routed to the point setters,
                // which translate the shape rather than reshape it.
                BasePoint = v;
            }
            else if (name == "CenterPoint" && System.Math.Abs(Theta) >= 5)
            {
                ValleLia.Math.Point v = ValleLia.Math.Point.Parse(value);
                // CenterPoint and DeflectionPoint are accepted only under the same Theta limits as
                // their getters; outside those limits the name falls through to the final else and
                // false is returned.
                CenterPoint = v;
            }
            else if (name == "DeflectionPoint" && System.Math.Abs(Theta) <= 90)
            {
                ValleLia.Math.Point v = ValleLia.Math.Point.Parse(value);
                DeflectionPoint = v;
            }
            else if (name == "CenterPointOfLower")
            {
                ValleLia.Math.Point v = ValleLia.Math.Point.Parse(value);
                CenterPointOfLower = v;
            }
            else if (name == "CenterPointOfUpper")
            {
                ValleLia.Math.Point v = ValleLia.Math.Point.Parse(value);
                CenterPointOfUpper = v;
            }
            else if (name == "FocusPoint")
            {
                ValleLia.Math.Point v = ValleLia.Math.Point.Parse(value);
                FocusPoint = v;
            }
            else if (name == "Normal")
            {
                ValleLia.Math.Point v = ValleLia.Math.Point.Parse(value);
                // Normal and Vector can be written here even though GetPropertyState reports them
                // as read-only.
                Normal = v;
            }
            else if (name == "Vector")
            {
                ValleLia.Math.Point v = ValleLia.Math.Point.Parse(value);
                Vector = v;
            }
            else
                return false;
            return true;
        }
        /// <summary>
        /// 設定されている各パラメータのチェックを行います。
        /// </summary>
        /// <param name="errs">エラー格納場所</param>
        /// <returns>エラーを検知した場合は偽(False)、検知しない場合は真(True)を表す値</returns>
        public override bool CheckParameters(StringCollection errs)
        {
            // Every check runs even after a failure, so all problems are reported together. errs
            // may be null, in which case only the result is returned.
            bool rc = true;

            // 図形エンティティのチェック
            if (WidthOfLower < 0.01)
            {
                rc = false;
                errs?.Add("下面の横に0以下の数値は指定できません");
            }

            if (WidthOfUpper < 0.01)
            {
                rc = false;
                errs?.Add("上面の横に0以下の数値は指定できません");
            }

            if (HeightOfLower < 0.01)
            {
                rc = false;
                errs?.Add("下面の縦に0以下の数値は指定できません");
            }

            if (HeightOfUpper < 0.01)
            {
                rc = false;
                errs?.Add("上面の縦に0以下の数値は指定できません");
            }

            // Fails only when both deflections are below 0.01; one small deflection on its own
            // passes this check.
            if (DeflectionOfLower < 0.01 && DeflectionOfUpper < 0.01)
            {
                rc = false;
                errs?.Add("上面の偏差と下面の偏差の両方に0以下の数値は指定できません");
            }

            double deflectionOfLower = WidthOfUpper * 0.5;
            
            // Each deflection must be at least half of the opposite face's width; for example,
            // WidthOfUpper 100 needs DeflectionOfLower of 50 or more. The stretch, tracker and
            // plane handlers clamp to the same halves.
            if (DeflectionOfLower < deflectionOfLower)
            {
                rc = false;
                errs?.Add("上面の横と下面の偏差の関係は、" +
                    "下面の偏差が上面の横の半分以上である必要があります");
            }

            double deflectionOfUpper = WidthOfLower * 0.5;

            if (DeflectionOfUpper < deflectionOfUpper)
            {
                rc = false;
                errs?.Add("下面の横と上面の偏差の関係は、" +
                    "上面の偏差が下面の横の半分以上である必要があります");
            }

            // Theta is valid from −135 to 135 inclusive, the same range ModifyAngle clamps to.
            if (Theta < -135)
            {
                rc = false;
                errs?.Add("傾き角度に-135未満の数値は指定できません");
            }

            if (Theta > 135)
            {
                rc = false;
                errs?.Add("傾き角度に135より大きい数値は指定できません");
            }

            // Straight lengths may be zero but not negative, whereas widths and heights must be at
            // least 0.01.
            if (StraightOfLower < 0)
            {
                rc = false;
                errs?.Add("下部側の直部長さに0未満の数値は指定できません");
            }

            if (StraightOfUpper < 0)
            {
                rc = false;
                errs?.Add("上部側の直部長さに0未満の数値は指定できません");
            }
            return rc;
        }
        /// <summary>
        /// パラメータ連携で追加するパラメータ名をすべて取得します。
        /// </summary>
        /// <returns>パラメータ名称一覧</returns>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // Unlike GetPropertyIDs, the geometry group here lists CenterPointOfLower,
            // CenterPointOfUpper, CenterPoint, DeflectionPoint and FocusPoint, and leaves out
            // BasePoint, Normal and Vector.
            StringCollection rc = base.GetParameterNamesOfParameterLink();

            // 「意匠リボン」
            rc.Add("Design.PenColor");      // 色(ペン色)
            rc.Add("Design.PenWidth");      // 太さ(ペン幅)
            rc.Add("Design.PenPattern");    // 種類(ペン種)
            rc.Add("Design.HatchStyleType");// ハッチスタイル
            rc.Add("Design.HatchPitch");    // ハッチ間隔
            rc.Add("Design.HatchWidth");    // 開口幅
            rc.Add("Design.Paint");         // 描画属性
            rc.Add("Design.CGColor");       // CG用色

            // 「建具リボン」
            rc.Add("Shape.WidthOfLower");           // 下辺長さ
            rc.Add("Shape.HeightOfLower");          // 高さ
            rc.Add("Shape.WidthOfUpper");           // 上辺長さ
            rc.Add("Shape.HeightOfUpper");          // 高さ
            rc.Add("Shape.Theta");                  // 傾き角
            rc.Add("Shape.DeflectionOfUpper");      // 上辺偏差
            rc.Add("Shape.DeflectionOfLower");      // 下辺偏差
            rc.Add("Shape.StraightOfUpper");        // 上辺直線長
            rc.Add("Shape.StraightOfLower");        // 下辺直線長
            rc.Add("Shape.VariousType");            // 種類
            rc.Add("Shape.OffsetOfYVector");        // オフセット
            rc.Add("Shape.CurveRadiusOfInside");    // 内側半径
            rc.Add("Shape.CurveRadiusOfOutside");    // 外側半径

            // 「表示リボン」
            rc.Add("Display.HideShapeOfUpper");     // 上図形
            rc.Add("Display.HideShapeOfLower");     // 下図形

            // 「建置リボン」
            rc.Add("Geometry.ArrangeBaseOfVarious");// 増築基準
            rc.Add("Geometry.CenterPointOfLower");  // 下中心
            rc.Add("Geometry.CenterPointOfUpper");  // 上中心
            rc.Add("Geometry.CenterPoint");         // 中心
            rc.Add("Geometry.DeflectionPoint");     // たわみ
            rc.Add("Geometry.FocusPoint");          // 焦点

            return rc;
        }

        /// <summary>
        /// ＣＡＤデータの変更可否を表示する属性情報名の、
        /// 名前の一覧を作成します。
        /// </summary>
        /// <param name="arg">ＣＡＤデータの属性情報名一覧取得用引数</param>
        /// <returns>初期状態の属性名ＩＤとは、直に作成した属性名ＩＤのリスト</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Every ID added here has a branch in GetPropertyState that decides whether it can be
            // edited.
            StringCollection rc = base.GetPropertyIDs(arg);

            // 「意匠リボン」
            rc.Add("Design.PenColor");      // 色(ペン色)
            rc.Add("Design.PenWidth");      // 太さ(ペン幅)
            rc.Add("Design.PenPattern");    // 種類(ペン種)
            rc.Add("Design.HatchStyleType");// ハッチスタイル
            rc.Add("Design.HatchPitch");    // ハッチ間隔
            rc.Add("Design.HatchWidth");    // 開口幅
            rc.Add("Design.Paint");         // 描画属性
            rc.Add("Design.CGColor");       // CG用色

            // 「建具リボン」
            rc.Add("Shape.WidthOfLower");           // 下辺長さ
            rc.Add("Shape.HeightOfLower");          // 高さ
            rc.Add("Shape.WidthOfUpper");           // 上辺長さ
            rc.Add("Shape.HeightOfUpper");          // 高さ
            rc.Add("Shape.Theta");                  // 傾き角
            rc.Add("Shape.DeflectionOfUpper");      // 上辺偏差
            rc.Add("Shape.DeflectionOfLower");      // 下辺偏差
            rc.Add("Shape.StraightOfUpper");        // 上辺直線長
            rc.Add("Shape.StraightOfLower");        // 下辺直線長
            rc.Add("Shape.VariousType");            // 種類
            rc.Add("Shape.OffsetOfYVector");        // オフセット
            rc.Add("Shape.CurveRadiusOfInside");    // 内側半径
            rc.Add("Shape.CurveRadiusOfOutside");    // 外側半径

            // 「表示リボン」
            rc.Add("Display.HideShapeOfUpper");     // 上図形
            rc.Add("Display.HideShapeOfLower");     // 下図形

            // 「建置リボン」
            rc.Add("Geometry.ArrangeBaseOfVarious");// 増築基準
            rc.Add("Geometry.BasePoint");           // 基点
            rc.Add("Geometry.Normal");              // 法線方向
            rc.Add("Geometry.Vector");              // ベクトル
            return rc;
        }

        /// <summary>
        /// ＣＡＤデータの変更可否を表す状態値を取得します。
        /// </summary>
        /// <param name="propertyID">属性情報名ＩＤ</param>
        /// <returns>ＣＡＤデータの属性情報名の変更可否を表す状態値</returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            // The base class decides first. Only IDs it reports as None are resolved here, and
            // unknown IDs stay None.
            PropertyState rc = base.GetPropertyState(propertyID);
            if (rc == PropertyState.None)
            {
                // Hatch pitch and hatch width are editable only while HatchStyleType is positive,
                // and Normal and Vector are always read-only here; every other ID this class adds
                // is editable.
                if (propertyID == "Design.PenColor")
                    rc = PropertyState.Normal;
                else if (propertyID == "Design.PenWidth")
                    rc = PropertyState.Normal;
                else if (propertyID == "Design.PenPattern")
                    rc = PropertyState.Normal;
                else if (propertyID == "Design.HatchStyleType")
                    rc = PropertyState.Normal;
                else if (propertyID == "Design.HatchPitch")
                    rc = HatchStyleType > 0 ? PropertyState.Normal : PropertyState.ReadOnly;
                else if (propertyID == "Design.HatchWidth")
                    rc = HatchStyleType > 0 ? PropertyState.Normal : PropertyState.ReadOnly;
                else if (propertyID == "Design.Paint")
                    rc = PropertyState.Normal;
                else if (propertyID == "Design.CGColor")
                    rc = PropertyState.Normal;
                else if (propertyID == "Shape.WidthOfLower")
                    rc = PropertyState.Normal;
                else if (propertyID == "Shape.HeightOfLower")
                    rc = PropertyState.Normal;
                else if (propertyID == "Shape.WidthOfUpper")
                    rc = PropertyState.Normal;
                else if (propertyID == "Shape.HeightOfUpper")
                    rc = PropertyState.Normal;
                else if (propertyID == "Shape.Theta")
                    rc = PropertyState.Normal;
                else if (propertyID == "Shape.DeflectionOfUpper")
                    rc = PropertyState.Normal;
                else if (propertyID == "Shape.DeflectionOfLower")
                    rc = PropertyState.Normal;
                else if (propertyID == "Shape.StraightOfUpper")
                    rc = PropertyState.Normal;
                else if (propertyID == "Shape.StraightOfLower")
                    rc = PropertyState.Normal;
                else if (propertyID == "Shape.VariousType")
                    rc = PropertyState.Normal;
                else if (propertyID == "Shape.OffsetOfYVector")
                    rc = PropertyState.Normal;
                else if (propertyID == "Shape.CurveRadiusOfInside")
                {
                    // Each curve radius is editable only when the primitive's matching inner or
                    // outer type is SingleCurve.
                    rc = (primitive.TypeIn != Primitives.CubeVarious.TypeFlag.SingleCurve)
                        ? PropertyState.ReadOnly : PropertyState.Normal;
                }
                else if (propertyID == "Shape.CurveRadiusOfOutside")
                {
                    rc = (primitive.TypeOut != Primitives.CubeVarious.TypeFlag.SingleCurve)
                        ? PropertyState.ReadOnly : PropertyState.Normal;
                }
                else if (propertyID == "Display.HideShapeOfUpper")
                    rc = PropertyState.Normal;
                else if (propertyID == "Display.HideShapeOfLower")
                    rc = PropertyState.Normal;
                else if (propertyID == "Geometry.ArrangeBaseOfVarious")
                    rc = PropertyState.Normal;
                else if (propertyID == "Geometry.BasePoint")
                    rc = PropertyState.Normal;
                else if (propertyID == "Geometry.Normal")
                    rc = PropertyState.ReadOnly;
                else if (propertyID == "Geometry.Vector")
                    rc = PropertyState.ReadOnly;
            }
            return rc;
        }

        /// <summary>
        /// 描画図形エンティティを作成します。
        /// </summary>
        /// <param name="drawingSurface">描画サーフェイス</param>
        /// <returns>描画図形エンティティ</returns>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // No draw entity is produced when the base helper returns null.
            DrawEntity rc = CreateBasicDrawEntity(drawingSurface);
            if (rc == null) return null;

            // 基本図形の取得
            // 図形比較の場合は輪郭線無しと分かる状態の専用図形を作成します
            Primitives.Primitive primitive = this.primitive;
            // The local variable shadows the field, so when a modified copy is needed, the clone
            // is drawn and the stored primitive keeps its Paint and pen colour.
            bool isCopy = false;
            // In drawing comparison, an unpainted shape is drawn from a clone switched to line
            // painting, so it still appears on screen.
            if (DrawingsComparison && primitive.Paint == PaintFlags.Null)
            {
                isCopy = true;
                primitive = primitive.Clone();
                primitive.Paint = PaintFlags.Line;
            }
            // 干渉対象図形のペン色変更
            if (CheckMode)
            {
                // 専用図形ではない場合は新規に作成
                if (!isCopy) primitive = primitive.Clone();
                // In check mode the pen colour comes from GetDisplayCheckColor. The primitive is
                // cloned first, unless the comparison step above has already cloned it.
                System.Drawing.Color checkColor = GetDisplayCheckColor();
                primitive.SetPenColor(checkColor);
            }

            // 図形エンティティタイプ毎の描画図形情報を描画図形エンティティに設定
            primitive.AddDrawItemsToDrawEntity(rc, drawingSurface);

            // 描画図形の検索範囲を描画図形エンティティに設定
            // マウスによる操作において図形を選択する為の位置は中心点とする
            ValleLia.Math.Point point = CenterPoint;
            // The search range is the single CenterPoint, taken into surface coordinates by the
            // transform matrix and then the scale; with a null surface the model point is used as
            // is. For |Theta| below 5 this point is the lower-face centre.
            if (drawingSurface != null)
            {
                ValleLia.Math.Matrix matrix = drawingSurface.TransformMatrix;
                point *= matrix;
                point *= drawingSurface.TransformScale;
            }
            System.Drawing.PointF pointF = (System.Drawing.PointF)point;
            rc.AddSearchRange(pointF);
            return rc;
        }

        /// <summary>
        /// マウス操作によるスナップ点を作成します。
        /// </summary>
        /// <param name="drawingSurface">描画サーフェイス</param>
        /// <returns>スナップポイント</returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // Each snap point's name is also a GetParameter name, which is how MeasureMove reads
            // the points back by the names that arrive in its argument.
            SearchPoints rc = new SearchPoints();
            // 位置点取得(左下,左上,右下,右上,左底,左頂,右底,右頂)
            ValleLia.Math.Point v1 = CenterPointOfLower;
            rc.AddPoint("CenterPointOfLower", v1, drawingSurface);
            ValleLia.Math.Point v2 = RightTopPointOfLower;
            rc.AddPoint("RightTopPointOfLower", v2, drawingSurface);
            ValleLia.Math.Point v3 = RightBottomPointOfLower;
            rc.AddPoint("RightBottomPointOfLower", v3, drawingSurface);
            ValleLia.Math.Point v4 = LeftTopPointOfLower;
            rc.AddPoint("LeftTopPointOfLower", v4, drawingSurface);
            ValleLia.Math.Point v5 = LeftBottomPointOfLower;
            rc.AddPoint("LeftBottomPointOfLower", v5, drawingSurface);
            ValleLia.Math.Point v6 = CenterPointOfUpper;
            rc.AddPoint("CenterPointOfUpper", v6, drawingSurface);
            ValleLia.Math.Point v7 = RightTopPointOfUpper;
            rc.AddPoint("RightTopPointOfUpper", v7, drawingSurface);
            ValleLia.Math.Point v8 = RightBottomPointOfUpper;
            rc.AddPoint("RightBottomPointOfUpper", v8, drawingSurface);
            ValleLia.Math.Point v9 = LeftTopPointOfUpper;
            rc.AddPoint("LeftTopPointOfUpper", v9, drawingSurface);
            ValleLia.Math.Point v10 = LeftBottomPointOfUpper;
            rc.AddPoint("LeftBottomPointOfUpper", v10, drawingSurface);
            ValleLia.Math.Point v11 = CenterPointOfPassLower;
            rc.AddPoint("CenterPointOfPassLower", v11, drawingSurface);
            ValleLia.Math.Point v12 = RightTopPointOfPassLower;
            rc.AddPoint("RightTopPointOfPassLower", v12, drawingSurface);
            ValleLia.Math.Point v13 = RightBottomPointOfPassLower;
            rc.AddPoint("RightBottomPointOfPassLower", v13, drawingSurface);
            ValleLia.Math.Point v14 = LeftTopPointOfPassLower;
            rc.AddPoint("LeftTopPointOfPassLower", v14, drawingSurface);
            ValleLia.Math.Point v15 = LeftBottomPointOfPassLower;
            rc.AddPoint("LeftBottomPointOfPassLower", v15, drawingSurface);
            ValleLia.Math.Point v16 = CenterPointOfPassUpper;
            rc.AddPoint("CenterPointOfPassUpper", v16, drawingSurface);
            ValleLia.Math.Point v17 = RightTopPointOfPassUpper;
            rc.AddPoint("RightTopPointOfPassUpper", v17, drawingSurface);
            ValleLia.Math.Point v18 = RightBottomPointOfPassUpper;
            rc.AddPoint("RightBottomPointOfPassUpper", v18, drawingSurface);
            ValleLia.Math.Point v19 = LeftTopPointOfPassUpper;
            rc.AddPoint("LeftTopPointOfPassUpper", v19, drawingSurface);
            ValleLia.Math.Point v20 = LeftBottomPointOfPassUpper;
            rc.AddPoint("LeftBottomPointOfPassUpper", v20, drawingSurface);
            ValleLia.Math.Point v21 = LeftBottomPointOfPass;
            rc.AddPoint("LeftBottomPointOfPass", v21, drawingSurface);
            ValleLia.Math.Point v22 = LeftTopPointOfPass;
            rc.AddPoint("LeftTopPointOfPass", v22, drawingSurface);
            ValleLia.Math.Point v23 = RightBottomPointOfPass;
            rc.AddPoint("RightBottomPointOfPass", v23, drawingSurface);
            ValleLia.Math.Point v24 = RightTopPointOfPass;
            rc.AddPoint("RightTopPointOfPass", v24, drawingSurface);

            // 傾き角が5度以上の場合中心、90度以下の場合はたわみ頂点を取得
            if (System.Math.Abs(Theta) >= 5)
            {
                // CenterPoint and DeflectionPoint are offered under the same Theta limits that
                // GetParameter and SetParameter use for them.
                ValleLia.Math.Point v25 = CenterPoint;
                rc.AddPoint("CenterPoint", v25, drawingSurface);
            }
            if (System.Math.Abs(Theta) <= 90)
            {
                ValleLia.Math.Point v26 = DeflectionPoint;
                rc.AddPoint("DeflectionPoint", v26, drawingSurface);
            }

            // 線分位置を取得(左右、上下(下面))
            ValleLia.Math.Line line = primitive.ShapeOfLower.get_EdgeLine(3);
            // Edge lines use the numbering 0 top, 1 left, 2 bottom and 3 right. Their names are
            // the OnLine parameters that GetParameter resolves with a fraction in brackets.
            rc.AddOnLine("OnLineRightOfLower", line, drawingSurface);
            line = primitive.ShapeOfLower.get_EdgeLine(1);
            rc.AddOnLine("OnLineLeftOfLower", line, drawingSurface);
            line = primitive.ShapeOfLower.get_EdgeLine(0);
            rc.AddOnLine("OnLineTopOfLower", line, drawingSurface);
            line = primitive.ShapeOfLower.get_EdgeLine(2);
            rc.AddOnLine("OnLineBottomOfLower", line, drawingSurface);

            // 線分位置を取得(左右、上下(上面))
            line = primitive.ShapeOfUpper.get_EdgeLine(3);
            rc.AddOnLine("OnLineRightOfUpper", line, drawingSurface);
            line = primitive.ShapeOfUpper.get_EdgeLine(1);
            rc.AddOnLine("OnLineLeftOfUpper", line, drawingSurface);
            line = primitive.ShapeOfUpper.get_EdgeLine(0);
            rc.AddOnLine("OnLineTopOfUpper", line, drawingSurface);
            line = primitive.ShapeOfUpper.get_EdgeLine(2);
            rc.AddOnLine("OnLineBottomOfUpper", line, drawingSurface);
            return rc;
        }

        /// <summary>
        /// マウス移動によるトラッカーを作成します。
        /// </summary>
        /// <param name="drawingSurface">描画サーフェイス</param>
        /// <returns>トラッカー</returns>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            // Axis tracker names are the arg.Name values that ModifyOnAxis dispatches on.
            // Lower-face handles move along Vector and YVector, while upper-face handles move
            // along the upper rectangle's own vector and Y vector.
            Trackers rc = new Trackers();

            ValleLia.Math.Point v10 = YVector;
            ValleLia.Math.Point v11 = TopPointOfLower;
            ValleLia.Math.Point v12 = TopPointOfLower;
            Tracker m1 = CreateModifyOnAxisTracker(
                    drawingSurface,
                    "TopPointOfLower",
                    v12,
                    v11,
                    v10);
            rc.Add(m1);

            ValleLia.Math.Point v13 = YVector * -1;
            ValleLia.Math.Point v14 = BottomPointOfLower;
            ValleLia.Math.Point v15 = BottomPointOfLower;
            Tracker m2 = CreateModifyOnAxisTracker(
                    drawingSurface,
                    "BottomPointOfLower",
                    v15,
                    v14,
                    v13);
            rc.Add(m2);

            ValleLia.Math.Point v16 = Vector * -1;
            ValleLia.Math.Point v17 = LeftPointOfLower;
            ValleLia.Math.Point v18 = LeftPointOfLower;
            Tracker m3 = CreateModifyOnAxisTracker(
                    drawingSurface,
                    "LeftPointOfLower",
                    v18,
                    v17,
                    v16);
            rc.Add(m3);

            ValleLia.Math.Point v19 = Vector;
            ValleLia.Math.Point v20 = RightPointOfLower;
            ValleLia.Math.Point v21 = RightPointOfLower;
            Tracker m4 = CreateModifyOnAxisTracker(
                    drawingSurface,
                    "RightPointOfLower",
                    v21,
                    v20,
                    v19);
            rc.Add(m4);

            ValleLia.Math.Point yn6 = primitive.ShapeOfUpper.YVector;
            ValleLia.Math.Point v14u = TopPointOfUpper;
            ValleLia.Math.Point v15u = TopPointOfUpper;
            Tracker m1u = CreateModifyOnAxisTracker(
                    drawingSurface,
                    "TopPointOfUpper",
                    v15u,
                    v14u,
                    yn6);
            rc.Add(m1u);

            ValleLia.Math.Point v23 = primitive.ShapeOfUpper.YVector * -1;
            ValleLia.Math.Point v24 = BottomPointOfUpper;
            ValleLia.Math.Point v25 = BottomPointOfUpper;
            Tracker m2u = CreateModifyOnAxisTracker(
                    drawingSurface,
                    "BottomPointOfUpper",
                    v25,
                    v24,
                    v23);
            rc.Add(m2u);

            ValleLia.Math.Point v26 =
                primitive.ShapeOfUpper.Vector * -1;
            ValleLia.Math.Point v27 = LeftPointOfUpper;
            ValleLia.Math.Point v28 = LeftPointOfUpper;
            Tracker m3u = CreateModifyOnAxisTracker(
                    drawingSurface,
                    "LeftPointOfUpper",
                    v28,
                    v27,
                    v26);
            rc.Add(m3u);

            ValleLia.Math.Point v29 = RightPointOfUpper;
            ValleLia.Math.Point v30 = RightPointOfUpper;
            Tracker m4u = CreateModifyOnAxisTracker(
                    drawingSurface,
                    "RightPointOfUpper",
                    v30,
                    v29,
                    primitive.ShapeOfUpper.Vector);
            rc.Add(m4u);

            ValleLia.Math.Point v31 = CenterPointOfUpper;
            ValleLia.Math.Point v32 = CenterPointOfUpper;
            Tracker m5u = CreateModifyOnAxisTracker(
                    drawingSurface,
                    "CenterPointOfUpper",
                    v32,
                    v31,
                    primitive.ShapeOfUpper.Normal);
            rc.Add(m5u);

            // The lower-centre handle points along the reversed normal, matching ModifyOnAxis,
            // which moves that centre against Normal as StraightOfLower grows.
            ValleLia.Math.Point v33 = Normal * -1;
            ValleLia.Math.Point v34 = CenterPointOfLower;
            ValleLia.Math.Point v35 = CenterPointOfLower;
            Tracker pm5 = CreateModifyOnAxisTracker(
                    drawingSurface,
                    "CenterPointOfLower",
                    v35,
                    v34,
                    v33);
            rc.Add(pm5);

            ValleLia.Math.Point v36 = Vector;
            ValleLia.Math.Point v37 = -YVector;
            ValleLia.Math.Point et2 = DeflectionPoint;
            ValleLia.Math.Point v38 = DeflectionPoint;
            // The deflection handle is built from −YVector and Vector, and ModifyOnPlane turns its
            // Y and X values into changes of the lower and upper deflections.
            Tracker pm12 = CreateModifyOnPlaneTracker(
                drawingSurface,
                "Deflection",
                v38,
                et2,
                v37,
                v36);
            rc.Add(pm12);

            // 角度取得用トラッカー(頂点角度)
            ValleLia.Math.Circle lv71 = primitive.ShapeOfTheta;
            ValleLia.Math.Circle lv72 = primitive.ShapeOfTheta;
            ValleLia.Math.Circle lv73 = primitive.ShapeOfTheta;
            ValleLia.Math.Circle lv74 = primitive.ShapeOfTheta;
            ValleLia.Math.Point lv111 = lv74.get_Edge(4);
            // The angle handle sits at edge 4 of ShapeOfTheta and turns about that circle's centre
            // and normal. Its name is the only one ModifyAngle acts on.
            Tracker mv1 = CreateModifyAngleTracker(
                    drawingSurface,
                    "CenterPointOfPassUpper",
                    lv111,
                    lv73.Center,
                    lv72.Normal,
                    lv71.Vector,
                    0);
            if (mv1 != null) mv1.Mode = TrackerMode.Chain;
            rc.Add(mv1);

            // 回転トラッカー
            ValleLia.Math.Point vector = Vector;
            ValleLia.Math.Point normal = Normal;
            ValleLia.Math.Point basePoint = BasePoint;
            // Both the rotation handle and the move handle sit on BasePoint, so the anchor chosen
            // by ArrangeBaseID is also the pivot and the grip.
            Tracker rt3 = CreateRotateTracker(
                drawingSurface,
                basePoint,
                GetRotateTrackerAngle(normal, vector, null));
            rc.Add(rt3);

            // 移動トラッカー
            ValleLia.Math.Point bp = BasePoint;
            Tracker mt = CreateMoveTracker(drawingSurface, bp);
            rc.Add(mt);
            return rc;
        }

        /// <summary>
        /// 図形エンティティの二重線拡大用図形を作成します。
        /// </summary>
        /// <param name="drawingSurface">描画サーフェイス</param>
        /// <returns>図形エンティティの二重線拡大用図形</returns>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            HiddenEntity rc = CreateBasicHiddenEntity(drawingSurface, gap);
            if (rc == null) return null;
            // The hidden-line items come straight from the stored primitive; no clone is made,
            // since no colour or paint is changed here.
            primitive.AddHiddenItemsToHiddenEntity(rc, drawingSurface);
            return rc;
        }

        /// <summary>
        /// 陰影図形オブジェクトを作成します。
        /// </summary>
        /// <param name="shadingDocument">陰影図形オブジェクト作成用引数</param>
        /// <returns>陰影図形オブジェクト</returns>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            // In check mode a clone carries the check colour as its CG colour, so the stored
            // colour is left alone; otherwise the stored primitive adds its shading items
            // directly.
            ShadingEntity rc = CreateBasicShadingEntity(shadingDocument);
            if (rc == null) return null;

            // 基本図形の取得
            if (CheckMode)
            {
                // 複製作成
                Primitives.Primitive primitive = this.primitive.Clone();

                // 色指定
                System.Drawing.Color checkColor = GetDisplayCheckColor();
                primitive.SetCGColor(checkColor);

                // 基本図形毎の陰影図形情報を陰影図形エンティティに設定
                primitive.AddShadingItemsToShadingEntity(
                    rc,
                    shadingDocument.Settings);
            }
            else
            {
                // 基本図形毎の陰影図形情報を陰影図形エンティティに設定
                primitive.AddShadingItemsToShadingEntity(
                    rc,
                    shadingDocument.Settings);
            }

            return rc;
        }

        /// <summary>
        /// 基本図形の境界矩形を取得します。
        /// </summary>
        /// <returns>境界矩形</returns>
        public override ValleLia.Math.Box GetBoundingBox()
        {
            ValleLia.Math.Box rc = primitive.GetBoundingBox();
            return rc;
        }

        /// <summary>
        /// 表示可視範囲と交差するかどうかを検査します。
        /// </summary>
        /// <param name="clipBox">表示可視範囲</param>
        /// <returns>交差する場合は真、
        /// 交差しない場合は偽</returns>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            bool rc;
            // 基準ポイントが表示可視範囲内の場合と判定
            ValleLia.Math.Point point = BasePoint;
            // Visibility is decided from BasePoint alone, so a shape whose anchor lies outside the
            // clip box counts as not intersecting even if other parts are inside it.
            rc = clipBox.Intersects(point);
            return rc;
        }

        /// <summary>
        /// エンティティ同士が実質的に同じ形状かどうかを取得します。
        /// </summary>
        /// <param name="entity">比較相手エンティティ</param>
        /// <returns>実質的に同じ形状と思われる場合は真、それ以外は偽</returns>
        public override bool IsNearShape(Entity entity)
        {
            // Any other entity type is never near. External references are compared on clones
            // moved by their external base points, so both sides share coordinates and neither
            // stored primitive moves. The allowed difference is 0.001.
            if (!(entity is CubeVarious src)) return false;
            // 外部参照判定
            Primitives.CubeVarious dest = primitive, source = src.primitive;
            if (IsExternal)
            {
                // 外部参照のため複製を作成
                dest = (Primitives.CubeVarious)dest.Clone();
                // 外部参照のため外部基点は複製する必要がある
                dest.Move(ExternalBasePoint);
            }
            if (src.IsExternal)
            {
                // 外部参照のため複製を作成
                source = (Primitives.CubeVarious)source.Clone();
                // 外部参照のため外部基点は複製する必要がある
                source.Move(src.ExternalBasePoint);
            }

            // 判定条件は多少の差異を有りとする
            if (!dest.IsNear(source, 0.001)) return false;
            return true;
        }

        /// <summary>
        /// 干渉対象エンティティの法線を取得します。
        /// </summary>
        /// <returns>法線</returns>
        public override ValleLia.Math.Point GetInterferenceNormal()
        {
            return Normal;
        }

        /// <summary>
        /// 干渉対象エンティティのベクトルを取得します。
        /// </summary>
        /// <returns>ベクトル</returns>
        public override ValleLia.Math.Point GetInterferenceVector()
        {
            return Vector;
        }

        // ------------------------------------------------------
        // インターフェイスメソッド
        // ------------------------------------------------------
        /// <summary>
        /// 移動を行います。
        /// </summary>
        /// <param name="arg">移動用引数</param>
        public virtual void Move(MoveArg arg)
        {
            // 復旧用データのバックアップ
            Backup();

            // Only Backup and a shift of the primitive happen here; no re-anchoring is needed,
            // because the whole shape moves.
            primitive.Move(arg.MoveVector);
        }

        /// <summary>
        /// 回転を行います。
        /// </summary>
        /// <param name="arg">回転用引数</param>
        public virtual void Rotate(RotateArg arg)
        {
            // 復旧用データのバックアップ
            Backup();

            // Rotation about arg.BasePoint works by moving that point to the origin, applying the
            // matrix and moving back. The order matters, because a rotation matrix turns points
            // about the origin.
            ValleLia.Math.Point enp = -arg.BasePoint;
            primitive.Move(enp);
            primitive.Rotate(arg.RotateMatrix);
            primitive.Move(arg.BasePoint);
        }

        /// <summary>
        /// 拡大縮小を行います。
        /// </summary>
        /// <param name="arg">拡大縮小用引数</param>
        public virtual void Scale(ScaleArg arg)
        {
            // 復旧用データのバックアップ
            Backup();

            // Uses the same shift, transform, shift-back order, so the scaling is centred on
            // arg.BasePoint rather than on the origin.
            ValleLia.Math.Point v = -arg.BasePoint;
            primitive.Move(v);
            primitive.Scale(arg.Scale);
            primitive.Move(arg.BasePoint);
        }

        /// <summary>
        /// 反転を行います。
        /// </summary>
        /// <param name="arg">反転用引数</param>
        public virtual void Reverse(ReverseArg arg)
        {
            // 復旧用データのバックアップ
            Backup();

            // Mirrors on each flagged axis about arg.BasePoint, using the same shift-around
            // pattern.
            ValleLia.Math.Point v = -arg.BasePoint;
            primitive.Move(v);
            primitive.Reverse(
                arg.ReverseX,
                arg.ReverseY,
                arg.ReverseZ);
            primitive.Move(arg.BasePoint);
        }

        /// <summary>
        /// 作図寸法ウィンドウからのパレットによる変更を行います。
        /// </summary>
        /// <param name="arg">作図寸法変更用引数</param>
        /// <returns>作図寸法で指定された位置に基点が移動した場合は真 (True)、
        /// 動かなかった場合は偽(False)を表す値</returns>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            // Returns false without changing anything unless both named points can be read and the
            // label pair matches one of the branches below.
            string parameter = null;

            // ラベル名が同じ場合は、変更不可と判断
            if (arg.BasePointName == arg.MovePointName) return false;

            // 移動位置の取得
            parameter = null;
            // v1 is the point named BasePointName and v2 the one named MovePointName. Both come
            // from GetParameter under the names CreateSearchPoints gave them and are parsed back
            // with Point.Parse.
            if (!GetParameter(arg.BasePointName, ref parameter))
                return false;
            ValleLia.Math.Point v1 = ValleLia.Math.Point.Parse(parameter);

            // 基点の取得
            if (!GetParameter(arg.MovePointName, ref parameter))
                return false;
            ValleLia.Math.Point v2 = ValleLia.Math.Point.Parse(parameter);

            // 移動位置が下部仕様点と下部仕様点の場合
            if (arg.BasePointLabel.EndsWith("OfLower") &&
                arg.MovePointLabel.EndsWith("OfLower"))
            {
                // 下面の寸法を定義
                ValleLia.Math.Rectangle rect = primitive.ShapeOfLower;
                // Labels ending in OfPassLower do not end with OfLower, so pass points never enter
                // this branch and fall through to the depth branches. Backup is taken only after
                // MeasureMoveRectangle succeeds.
                if (!arg.MeasureMoveRectangle(ref rect, v1, v2))
                    return false;

                Backup();

                // 寸法から値を設定
                primitive.ShapeOfLower.Width = rect.Width;
                primitive.ShapeOfLower.Height = rect.Height;
                primitive.ShapeOfLower.Center = rect.Center;
            }
            // 移動位置が上部仕様点と上部仕様点の場合
            else if (arg.BasePointLabel.EndsWith("OfUpper") &&
                     arg.MovePointLabel.EndsWith("OfUpper"))
            {
                // 上面の寸法を定義
                ValleLia.Math.Rectangle rect = primitive.ShapeOfUpper;
                if (!arg.MeasureMoveRectangle(ref rect, v1, v2))
                    return false;

                Backup();

                // 寸法から値を設定
                primitive.WidthOfUpper = rect.Width;
                // WidthOfUpper and HeightOfUpper are stored first, and ShapeOfUpper.Center is read
                // only afterwards, so the shift applied to ShapeOfLower.Center is measured against
                // the resized upper face.
                primitive.HeightOfUpper = rect.Height;
                ValleLia.Math.Point v =
                    rect.Center - primitive.ShapeOfUpper.Center;
                primitive.ShapeOfLower.Center += v;
            }
            // 移動位置が下部仕様点と下部伸長線点の場合
            // 移動位置が下部伸長線点と下部仕様点の場合
            else if (arg.BasePointLabel.EndsWith("OfLower") &&
                     arg.MovePointLabel.EndsWith("OfPassLower") ||
                     arg.BasePointLabel.EndsWith("OfPassLower") &&
                     arg.MovePointLabel.EndsWith("OfLower"))
            {
                // 下面の寸法を定義
                ValleLia.Math.Rectangle rect = primitive.ShapeOfLower;
                double value = 0;
                // The condition reads as (OfLower with OfPassLower) or (OfPassLower with OfLower),
                // because && binds tighter than ||. MeasureMoveDepth supplies the new straight
                // length.
                if (!arg.MeasureMoveDepth(rect, ref value, v1, v2, true))
                    return false;

                Backup();

                // 直線部の移動
                if (arg.MovePointLabel.EndsWith("OfLower"))
                {
                    // When the face point is the one moved, the lower centre shifts by the change
                    // along Normal; for example, StraightOfLower going from 100 to 80 moves it 20
                    // along Normal. When the pass point is moved, only the length changes.
                    ValleLia.Math.Point v =
                        Normal * (StraightOfLower - value);
                    primitive.ShapeOfLower.Center += v;
                }
                primitive.StraightOfLower = value;
            }
            // 移動位置が上部仕様点と上部伸長線点の場合
            // 移動位置が上部伸長線点と上部仕様点の場合
            else if (arg.BasePointLabel.EndsWith("OfUpper") &&
                     arg.MovePointLabel.EndsWith("OfPassUpper") ||
                     arg.BasePointLabel.EndsWith("OfPassUpper") &&
                     arg.MovePointLabel.EndsWith("OfUpper"))
            {
                // 上面の寸法を定義
                ValleLia.Math.Rectangle rect = primitive.ShapeOfUpper;
                double value = 0;
                if (!arg.MeasureMoveDepth(rect, ref value, v1, v2, true))
                    return false;

                Backup();

                // 直線部の移動
                if (arg.MovePointLabel.EndsWith("OfPassUpper"))
                {
                    // Here the shift happens when the pass point is the one moved, and it uses the
                    // upper rectangle's normal; for example, going from 100 to 80 moves the lower
                    // centre 20 along it.
                    double dValue = StraightOfUpper - value;
                    ValleLia.Math.Point v =
                        rect.Normal * dValue;
                    primitive.ShapeOfLower.Center += v;
                }
                primitive.StraightOfUpper = value;
            }
            // 傾き角度が垂直線の場合
            // 移動位置が下部仕様点と上部仕様点の場合
            // 移動位置が上部仕様点と下部仕様点の場合
            else if (Calc.IsNearValue(Theta, 90) &&
                     (arg.BasePointLabel.EndsWith("OfLower") &&
                      arg.MovePointLabel.EndsWith("OfUpper") ||
                      arg.BasePointLabel.EndsWith("OfUpper") &&
                      arg.MovePointLabel.EndsWith("OfLower")))
            {

                // 移動ベクトルと引数ベクトルが同一の場合
                if (ValleLia.Math.Point.IsParallel(Vector, arg.Vector))
                {
                    // Reached only when Theta is within tolerance of 90 and one label is on each
                    // face. The direction of arg.Vector decides whether the upper straight length
                    // (arg.Vector parallel to Vector) or the lower one (parallel to Normal)
                    // changes.
                    double v21 = 0;

                    // 上面の寸法を定義
                    ValleLia.Math.Rectangle rect = primitive.ShapeOfUpper;
                    if (!arg.MeasureMoveDepth(rect, ref v21, v1, v2, true))
                        return false;

                    Backup();

                    // The measured depth is scaled by 1 − 1/AfterRate; for example, 100 with
                    // AfterRate 2 becomes 50.
                    v21 -= 1 / arg.AfterRate * v21;

                    // 下部側への変更の場合は直線部の移動
                    if (arg.MovePointLabel.EndsWith("OfLower"))
                    {
                        ValleLia.Math.Point enp = Vector * v21;
                        // Moving a lower-face point also shifts the lower centre along Vector by
                        // the same amount.
                        primitive.ShapeOfLower.Center += enp;
                    }
                    primitive.StraightOfUpper += v21;
                }
                // 移動ベクトルと引数ベクトルが垂直の場合
                else if (ValleLia.Math.Point.IsParallel(Normal, arg.Vector))
                {
                    double value = 0;

                    // 下面の寸法を定義
                    ValleLia.Math.Rectangle rect = primitive.ShapeOfLower;
                    if (!arg.MeasureMoveDepth(rect, ref value, v1, v2, true))
                        return false;

                    Backup();

                    value -= 1 / arg.AfterRate * value;

                    // 下部側への変更の場合は直線部の移動
                    if (arg.MovePointLabel.EndsWith("OfLower"))
                    {
                        ValleLia.Math.Point v =
                            Normal * value;
                        // The lower centre moves against Normal as StraightOfLower grows, matching
                        // the CenterPointOfLower tracker.
                        primitive.ShapeOfLower.Center -= v;
                    }
                    primitive.StraightOfLower += value;
                }
                return true;
            }
            else
                return false;
            return true;
        }

        /// <summary>
        /// 基本図形リスト(作図寸法で動作するパーツ)を作成します。
        /// </summary>
        /// <returns>基本図形リスト(作図寸法で動作するパーツ)</returns>
        public virtual ValleLia.Primitives.PrimitiveList CreatePrimitiveList()
        {
            ValleLia.Primitives.PrimitiveList rc =
                new ValleLia.Primitives.PrimitiveList();
            // A clone is handed out rather than the stored primitive, so callers work on their own
            // object.
            rc.Add(primitive.Clone());
            return rc;
        }

        /// <summary>
        /// 指定軸に沿った変更処理を行います。
        /// </summary>
        /// <param name="arg">指定軸に沿った変更処理用引数</param>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            // 復旧用データのバックアップ
            Backup();

            // Backup is taken before the name is checked, so an unrecognised name still records an
            // undo step while changing nothing.
            double length;
            double value;
            // 上頂点の移動
            if (arg.Name == "TopPointOfLower" || arg.Name == "BottomPointOfLower")
            {
                // A centred handle doubles the value and leaves the centre alone, so both sides
                // grow. Otherwise the value is applied once and the centre moves half the change;
                // for example, a clamped height of 120 from 100 via TopPointOfLower subtracts
                // YVector × (−10), moving the centre 10 along YVector.
                if (arg.basePointIsCenter)
                {
                    // 引数が中心点の場合は引数値を倍にして対称の変更になる様にする
                    value = Calc.GetAboveMinimumValue(false, HeightOfLower, arg.Value * 2);
                }
                else
                {
                    value = Calc.GetAboveMinimumValue(false, HeightOfLower, arg.Value);
                    if (arg.Name == "TopPointOfLower")
                    {
                        ValleLia.Math.Point point = YVector * ((HeightOfLower - value) * 0.5);
                        primitive.ShapeOfLower.Center -= point;
                    }
                    else
                    {
                        ValleLia.Math.Point point = YVector * ((HeightOfLower - value) * 0.5);
                        primitive.ShapeOfLower.Center += point;
                    }
                }
                primitive.ShapeOfLower.Height = value;
            }
            else if (arg.Name == "RightPointOfUpper" || arg.Name == "LeftPointOfUpper")
            {
                // 下面のたわみ値の取得
                double successivelyDeflection = DeflectionOfLower;

                // For the upper width the centred case only caps the width at twice
                // DeflectionOfLower. The one-sided case also shifts the deflection by half the
                // width change times tan·cos of Theta, as UpperVectorStretch does.
                if (arg.basePointIsCenter)
                {
                    // 引数が中心点の場合は引数値を倍にして対称の変更になる様にする
                    length = Calc.GetAboveMinimumValue(false, WidthOfUpper, arg.Value * 2);

                    // 変更後のたわみ値が上辺幅対比で1倍を超えた場合は1倍に制御する必要が有る
                    if (length > DeflectionOfLower * 2) length = DeflectionOfLower * 2;
                }
                else
                {
                    length = Calc.GetAboveMinimumValue(false, WidthOfUpper, arg.Value);

                    // 傾き角(ラジアン値)
                    double t = Angle.ToRadian(Theta);

                    // 移動ベクトルによる増加比率
                    double increaseRatioOfVector = System.Math.Tan(t) * System.Math.Cos(t);

                    // 移動量
                    double widthOfColumnMovement = (length - WidthOfUpper) / 2 * increaseRatioOfVector;

                    // 変更後のたわみ値
                    if (arg.Name == "RightPointOfUpper")
                    {
                        // 右方向変更時
                        successivelyDeflection = widthOfColumnMovement + successivelyDeflection;
                    }
                    else
                    {
                        // 左方向変更時
                        successivelyDeflection = successivelyDeflection - widthOfColumnMovement;
                    }

                    // 変更後のたわみ値が上辺幅対比で1倍を超えた場合は1倍に制御する必要が有る
                    if (length > successivelyDeflection * 2)
                    {
                        // Caps the width as UpperVectorStretch does: width and deflection are
                        // solved together, so that the deflection ends at half the width.
                        if (arg.Name == "RightPointOfUpper")
                        {
                            // 右方向変更時
                            double v55 = WidthOfUpper / 2;
                            double change = (v55 - DeflectionOfLower) / (increaseRatioOfVector - 1);
                            length = WidthOfUpper + change * 2;
                        }
                        else
                        {
                            // 左方向変更時
                            double v59 = WidthOfUpper / 2;
                            double change = (v59 - DeflectionOfLower) / (increaseRatioOfVector + 1);
                            length = WidthOfUpper - change * 2;
                        }
                        successivelyDeflection = length / 2;
                    }

                    // 伸縮による移動量を中心基準に値変更する
                    if (arg.Name == "RightPointOfUpper")
                    {
                        // 右方向変更時
                        ValleLia.Math.Rectangle rectUpper = primitive.ShapeOfUpper;
                        // The upper face's half change is applied to ShapeOfLower.Center along the
                        // upper vector, together with a Normal × sin(Theta) correction whose sign
                        // is opposite for right and left.
                        double v65 = (WidthOfUpper - length) / 2;
                        ValleLia.Math.Point point = rectUpper.Vector * v65;
                        primitive.ShapeOfLower.Center -= point;
                        ValleLia.Math.Point vIn = Normal
                            * ((WidthOfUpper - length) / 2)
                            * System.Math.Sin(t);
                        primitive.ShapeOfLower.Center += vIn;
                    }
                    else
                    {
                        // 左方向変更時
                        ValleLia.Math.Rectangle rectUpper = primitive.ShapeOfUpper;
                        double v75 = (WidthOfUpper - length) / 2;
                        ValleLia.Math.Point point = rectUpper.Vector * v75;
                        primitive.ShapeOfLower.Center += point;
                        ValleLia.Math.Point vIn = Normal
                            * ((WidthOfUpper - length) / 2)
                            * System.Math.Sin(t);
                        primitive.ShapeOfLower.Center -= vIn;
                    }
                }
                primitive.DeflectionOfLower = successivelyDeflection;
                primitive.WidthOfUpper = length;
            }
            else if (arg.Name == "TopPointOfUpper" || arg.Name == "BottomPointOfUpper")
            {
                if (arg.basePointIsCenter)
                {
                    // 引数が中心点の場合は引数値を倍にして対称の変更になる様にする
                    value = Calc.GetAboveMinimumValue(false, HeightOfUpper, arg.Value * 2);
                }
                else
                {
                    value = Calc.GetAboveMinimumValue(false, HeightOfUpper, arg.Value);
                    if (arg.Name == "TopPointOfUpper")
                    {
                        // The upper-face height shifts the centre along the entity's YVector, the
                        // same vector the lower-face case uses.
                        ValleLia.Math.Point point = YVector * ((HeightOfUpper - value) * 0.5);
                        primitive.ShapeOfLower.Center -= point;
                    }
                    else
                    {
                        ValleLia.Math.Point point = YVector * ((HeightOfUpper - value) * 0.5);
                        primitive.ShapeOfLower.Center += point;
                    }
                }
                primitive.HeightOfUpper = value;
            }
            else if (arg.Name == "RightPointOfLower" || arg.Name == "LeftPointOfLower")
            {
                // 上面のたわみ値の取得
                double successivelyDeflection = DeflectionOfUpper;

                // Lower-width counterpart, which adjusts DeflectionOfUpper. Because
                // ShapeOfLower.Center belongs to this face, the centre moves only along Vector,
                // with no Normal correction.
                if (arg.basePointIsCenter)
                {
                    // 引数が中心点の場合は引数値を倍にして対称の変更になる様にする
                    length = Calc.GetAboveMinimumValue(false, WidthOfLower, arg.Value * 2);

                    // 変更後のたわみ値が下辺幅対比で1倍を超えた場合は1倍に制御する必要が有る
                    if (length > DeflectionOfUpper * 2) length = DeflectionOfUpper * 2;
                }
                else
                {
                    length = Calc.GetAboveMinimumValue(false, WidthOfLower, arg.Value);

                    // 傾き角(ラジアン値)
                    double t = Angle.ToRadian(Theta);

                    // 移動ベクトルによる増加比率
                    double increaseRatioOfVector = System.Math.Tan(t) * System.Math.Cos(t);

                    // 移動量
                    double widthOfColumnMovement = (length - WidthOfLower) / 2 * increaseRatioOfVector;

                    // 変更後のたわみ値
                    if (arg.Name == "RightPointOfLower")
                    {
                        // 右方向変更時
                        successivelyDeflection = widthOfColumnMovement + successivelyDeflection;
                    }
                    else
                    {
                        // 左方向変更時
                        successivelyDeflection = successivelyDeflection - widthOfColumnMovement;
                    }

                    // 変更後のたわみ値が下辺幅対比で1倍を超えた場合は1倍に制御する必要が有る
                    if (length > successivelyDeflection * 2)
                    {
                        if (arg.Name == "RightPointOfLower")
                        {
                            // 右方向変更時
                            double v155 = WidthOfLower / 2;
                            // For example, width 100, DeflectionOfUpper 60 and Theta 30 (tt 0.5):
                            // on the right, (50 − 60) / (0.5 − 1) = 20 gives length 140 and
                            // deflection 70; on the left, (50 − 60) / 1.5 = −6.667 gives length
                            // 113.333.
                            double change = (v155 - DeflectionOfUpper) / (increaseRatioOfVector - 1);
                            length = WidthOfLower + change * 2;
                        }
                        else
                        {
                            // 左方向変更時
                            double v159 = WidthOfLower / 2;
                            double change = (v159 - DeflectionOfUpper) / (increaseRatioOfVector + 1);
                            length = WidthOfLower - change * 2;
                        }
                        successivelyDeflection = length / 2;
                    }

                    // 伸縮による移動量を中心基準に値変更する
                    if (arg.Name == "RightPointOfLower")
                    {
                        // 右方向変更時
                        ValleLia.Math.Point point = Vector * ((WidthOfLower - length) / 2);
                        primitive.ShapeOfLower.Center -= point;
                    }
                    else
                    {
                        // 左方向変更時
                        ValleLia.Math.Point point = Vector * ((WidthOfLower - length) / 2);
                        primitive.ShapeOfLower.Center += point;
                    }
                }
                primitive.DeflectionOfUpper = successivelyDeflection;
                primitive.ShapeOfLower.Width = length;
            }
            else if (arg.Name == "CenterPointOfLower")
            {
                // 下部側の直部長さの変更
                value = Calc.GetAboveMinimumValue(true, StraightOfLower, arg.Value);
                // The lower straight length moves the lower centre against Normal by the gain; for
                // example, going from 30 to 50 moves it 20 against Normal. The upper straight
                // length below changes on its own.
                ValleLia.Math.Point point = Normal * (value - StraightOfLower);
                primitive.ShapeOfLower.Center -= point;
                primitive.StraightOfLower = value;
            }
            else if (arg.Name == "CenterPointOfUpper")
            {
                // 上部側の直部長さの変更
                value = Calc.GetAboveMinimumValue(true, StraightOfUpper, arg.Value);
                primitive.StraightOfUpper = value;
            }
        }

        /// <summary>
        /// 正面（Ｙ軸）方向の変更処理を行います。
        /// </summary>
        /// <param name="arg">正面（Ｙ軸）方向の変更処理用引数</param>
        public virtual void ModifyOnPlane(ModifyOnPlaneArg arg)
        {
            // 復旧用データのバックアップ
            Backup();

            // The Y value adds to DeflectionOfLower. The X value adjusts DeflectionOfUpper,
            // subtracted when Theta is positive and added otherwise.
            double value2, value;

            // 正面方向の処理
            value = DeflectionOfLower + arg.YValue;
            value2 = DeflectionOfUpper;
            if (Theta > 0)
                value2 = value2 - arg.XValue;
            else
                value2 = arg.XValue + value2;

            // 作った直線が内側まで伸びたら元に戻す
            if (value2 < WidthOfLower * 0.5)
            {
                // Each deflection is clamped to at least half of the opposite face's width, the
                // rule CheckParameters enforces; for example, WidthOfLower 100 and a result of 40
                // give 50. The values are stored without rounding.
                value2 = WidthOfLower * 0.5;
            }

            // 作った直線が内側まで伸びたら元に戻す
            if (value < WidthOfUpper * 0.5)
            {
                value = WidthOfUpper * 0.5;
            }

            // 値を設定する
            primitive.DeflectionOfLower = value;
            primitive.DeflectionOfUpper = value2;
        }

        /// <summary>
        /// 指定軸に沿った角度変更処理を行います。
        /// </summary>
        /// <param name="arg">指定軸に沿った角度変更処理用引数</param>
        public virtual void ModifyAngle(ModifyAngleArg arg)
        {
            // 復旧用データのバックアップ
            Backup();

            // Only the CenterPointOfPassUpper handle is acted on; any other name leaves Theta
            // unchanged after the Backup.
            if (arg.Name == "CenterPointOfPassUpper")
            {
                double a;
                double value = arg.Angle;
                // 角度変更
                Theta += value;
                // Full turns are removed by integer division: for example, Theta 370 gives a = 360
                // and Theta 10, and 730 gives a = 720 and Theta 10. The result is then clamped to
                // ±135, so 200 becomes 135.
                if (System.Math.Abs(Theta) > 360)
                {
                    // 360度以上は360度以内に抑える
                    a = (int)System.Math.Abs(Theta) / 360 * 360;
                    Theta = Theta - a;
                }

                // 基点からのトラッカー位置とより現在の図形が変わってしまうので、
                // 値を変更した時点で範囲外にならない様に、
                // 角度変更可能範囲はトラッカー位置で制御するのではなく、
                // 角度値にて制御する必要が有る
                if (Theta > 135)
                {
                    // 上端の角度は135度以上にならない様に制御する
                    Theta = 135;
                }
                else if (Theta < -135)
                {
                    // 下端の角度は-135度以上にならない様に制御する
                    Theta = -135;
                }
            }
        }

        // ------------------------------------------------------
        // CubeVarious(CubeVarious)メソッド
        // ------------------------------------------------------
        /// <summary>
        /// 比較計算用フラグを取得及び設定します。
        /// </summary>
        public virtual ushort PrimitiveHL_Flags
        { get
            {
                ushort rc = primitive.HL_Flags;
                return rc;
            }
            set
            {
                // An unchanged value skips Backup, like the other pass-through properties.
                if (PrimitiveHL_Flags != value)
                {
                    Backup();
                    primitive.HL_Flags = value;
                }
            }
        }

        /// <summary>
        /// 陰影図形の透明度を取得または設定します。
        /// </summary>
        public virtual ShadingSettings.AlphaTypes ShadingAlphaType
        { get
            {
                ShadingSettings.AlphaTypes rc = primitive.ShadingAlphaType;
                return rc;
            }
            set
            {
                // Same change-then-Backup rule for the shading transparency, which is stored on
                // the primitive.
                if (primitive.ShadingAlphaType != value)
                {
                    Backup();
                    primitive.ShadingAlphaType = value;
                }
            }
        }

        /// <summary>
        /// 形状を伸縮させます
        /// </summary>
        public virtual void Stretch(StretchArg arg)
        {
            // The selection is tested against the eight corners in GetCubeVariousEdgePoints order,
            // so cornerFlag[i] belongs to corner i of that list.
            ValleLia.Tools.Int32Collection stretchTypes;
            // 形状点リストの取得
            ValleLia.Math.PointArray solid = GetCubeVariousEdgePoints();

            // 選択範囲内に入っている形状点列フラグの取得
            bool[] cornerFlag = arg.SelectRange.GetIndexOfInsideEdgePoints(solid);

            // フラグから伸縮種類を取得
            stretchTypes = GetStretchType(cornerFlag);

            // 対象と見なされる伸縮項目が有れば形状を伸縮する
            if (stretchTypes.Count > 0)
            {
                // 復旧用データのバックアップ
                Backup();

                // The single Backup above covers every change made here, because the stretch
                // helpers write the primitive's fields directly instead of going through the
                // properties.
                CubeVariousStretch(arg, solid, stretchTypes);
            }
        }
    }
}
