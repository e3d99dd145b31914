/*
 * Wraps a cylinder-barrel primitive as an editable drawing entity. The primitive holds a lower
 * circle (center, normal, vector, radius), a pass circle with its own RadiusOfPass, an upper
 * circle and a Depth along the normal. Nearly every setter compares first and calls Backup only
 * before a real change to the primitive. Placement is routed through BasePoint, whose meaning
 * depends on ArrangeBaseID. String-keyed GetParameter/SetParameter expose the same properties to
 * external references, search points and MeasureMove. Stretch, tracker edits and measuring all end
 * up changing the lower center, the lower radius, RadiusOfPass or Depth. Swell (RadiusOfPass minus
 * the lower radius) is kept at most half the depth.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General {

/// <summary>
/// The entity owns exactly one primitive, created in the constructor. Copy and Read fill that
/// instance in place and nothing reassigns the field, so the reference is fixed for the entity's
/// life. Drawing, shading and CreatePrimitiveList work on clones whenever they need to alter it.
/// </summary>
[Serializable]
public class CylinderBarrel : CommonEntity,
                                      IMove, IRotate, IScale, IReverse, IMeasure, 
                                      IModifyOnAxis, IModifyRadiusOfCircle,
                                      ICreatePrimitiveList, IDeleteRange, IPrimitiveHL_Flags,
										IShadingAlphaType, IStretch {
		#region 宣言

        // 本体
        private ValleLia.Primitives.CylinderBarrel primitive;

        // 計算プロパティ
        private int arrangeBaseID;

		#endregion

		#region ライフサイクル

		/// <summary>
        /// コンストラクタ
        /// </summary>
        public CylinderBarrel() {

            // 本体
            this.primitive = new ValleLia.Primitives.CylinderBarrel();
        }

		#endregion

        #region 設計
        // 設計

        /// <summary>
        /// ベクトル
        /// </summary>
        public Math.Point Vector {

            // The orientation lives only on the lower circle. The upper and pass circles are read
            // from the primitive but have no orientation setter here, so Vector and Normal
            // describe the whole body.
            get {

                return this.primitive.ShapeOfLower.Vector;
            }

            set {
                
                // An equal value skips Backup entirely, so assigning the current vector leaves no
                // recorded change.
                if (this.Vector == value) {
                    // GC.KeepAlive(this) only keeps this instance reachable up to this call. It
                    // has no effect on any value, here or in the many other places it appears.
                    GC.KeepAlive(this);    
                } else {
                    // Backup runs before the primitive is touched, so whatever it records is the
                    // state before the change. The same order is kept in every setter below.
                    this.Backup();
                    
                    this.primitive.ShapeOfLower.Vector = value;
                }
            }
        }

        /// <summary>
        /// YVector
        /// </summary>
        public Math.Point YVector {

            get {

                // 底面を使う
                Math.Point r = this.Vector;
                // Derived and read-only: the cross product Normal × Vector. For example, a normal
                // of (0,0,1) and a vector of (1,0,0) give (0,1,0). CreateTrackers uses it as the
                // second in-plane axis of the circles.
                Math.Point result = Math.Point.Cross(this.Normal, r);
                
                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 法線ベクトル
        /// </summary>
        public Math.Point Normal {

            get {

                // The normal is also the axis along which Depth is measured. Depth, stretch and
                // measure code shift the lower center by Normal times a depth change, which keeps
                // the upper face in place.
                return this.primitive.ShapeOfLower.Normal;
            }

            set {
                
                // Same compare-then-Backup rule as Vector, with Normal stored on the lower circle.
                if (this.Normal == value) {
                    GC.KeepAlive(this);    
                } else {
                    this.Backup();
                    
                    this.primitive.ShapeOfLower.Normal = value;
                }
            }
        }

        /// <summary>
        /// 線色
        /// 
        /// 端点モードでも、線分モードでも有効
        /// </summary>
        public override short PenColor {

            get {

                // Pen, hatch, paint and colour attributes are stored on the primitive itself, not
                // on the lower circle.
                return this.primitive.PenColor;
            }

            set {

                // Only a differing value causes a Backup and a write.
                if (this.primitive.PenColor != value) {
                    this.Backup();

                    this.primitive.PenColor = value;
                }
            }
        }

        /// <summary>
        /// 線幅
        /// 
        /// 端点モードでも、線分モードでも有効
        /// </summary>
        public override short PenWidth {

            get {

                return this.primitive.PenWidth;
            }

            set {

                // Same compare-then-Backup pattern as PenColor.
                if (this.primitive.PenWidth != value) {
                    this.Backup();

                    this.primitive.PenWidth = value;
                }
            }
        }
		/// <summary>
        /// 線模様
        /// 
        /// 端点モードでも、線分モードでも有効
        /// 
        /// イージーペイントはこの機能を使用する
        /// </summary>
        public override short PenPattern {

            get {

                return this.primitive.PenPattern;
            }

            set {

                // Same compare-then-Backup pattern as PenColor.
                if (this.primitive.PenPattern != value) {
                    this.Backup();

                    this.primitive.PenPattern = value;
                }
            }
        }

        /// <summary>
        /// ハッチングスタイル
        /// </summary>
        public override short HatchStyle {

            get {

                return this.primitive.HatchStyle;
            }

            set {

                // Setting the style id also overwrites HatchPitch with the table pitch for that
                // id. Any custom pitch is replaced, so set HatchStyle before HatchPitch, not
                // after.
                if (this.primitive.HatchStyle != value) {
                    this.Backup();

                    this.primitive.HatchStyle = value;

                    float pitch;
                    
                    short r = this.primitive.HatchStyle;
                    // The hatch table on Application turns the style id into its default pitch.
                    pitch = Application.HatchStyles.GetHatchPitch(r);
                
                    this.primitive.HatchPitch = pitch;

                    GC.KeepAlive(this);    
                }
            }
        }

        /// <summary>
        /// ハッチングスタイル種別
        /// 
        /// 属性メニュー専用の機能
        /// Layer.HatchStyleに対するメソッド
        /// </summary>
        public override short HatchStyleType {

            get {

                short result;

                // HatchStyle取得
                short r = this.primitive.HatchStyle;

                // The type is not stored; it is looked up from the stored style id each time it is
                // read.
                result = Application.HatchStyles.GetHatchStyleType(r);

                GC.KeepAlive(this);    
                return result;
            }

            set {

                short id;

                // HatchStyle取得
                id = Application.HatchStyles.GetNearID(value, this.HatchPitch);

                if (this.primitive.HatchStyle != id) {
                    this.Backup();

                    // HatchStyle設定
                    this.primitive.HatchStyle = id;

                    ValleLia.Primitives.CylinderBarrel hi = this.primitive;

                    // HatchPitch有無チェック
                    short r = hi.HatchStyle;
                    // A pitch is filled in only for a nonzero style whose stored pitch is still
                    // below 0.1. An explicit pitch already set by the user is kept.
                    if (r > 0 && hi.HatchPitch < 0.1f) {
                        float pitch = Application.HatchStyles.GetHatchPitch(r);
                        this.primitive.HatchPitch = pitch;
                    }

                    GC.KeepAlive(this);    
                }
            }
        }

        /// <summary>
        /// ハッチングピッチ
        /// </summary>
        public override float HatchPitch {

            get {

                float result;

                ValleLia.Primitives.CylinderBarrel r = this.primitive;

                result = r.HatchPitch;
                // Values below 0.1 count as "unset", so the getter falls back to the style table.
                // For example, a stored 0 with a style whose table pitch is 2.5 reads as 2.5.
                if (result < 0.1f) {        // 未設定はスタイル指定時のみ

                    short hatchStyle = r.HatchStyle;
                    result = Application.HatchStyles.GetHatchPitch(hatchStyle);
                }
                
                GC.KeepAlive(this);    
                return result;
            }

            set {

                // Pitches below 0.1 are ignored because they would read back as "unset". The pitch
                // is stored first, so the GetNearID call that follows sees the new value through
                // the getter and picks the style id closest to it.
                if (this.primitive.HatchPitch != value && !(value < 0.1f)) {
                    this.Backup();
                    
                    this.primitive.HatchPitch = value;

                    // HatchStyle更新
                    this.primitive.HatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
                    
                    GC.KeepAlive(this);    
                }
            }
        }

        /// <summary>
        /// ハッチング線幅
        /// </summary>
        public override short HatchWidth {

            get {

                short r = this.primitive.HatchWidth;

                int result;
                // A stored width of 0 is reported as 1, so callers always see a width of at least
                // 1 when the stored value is 0.
                if (r == 0) {
                    result = 1;
                } else {
                    result = r;
                }
                return (short)result;
            }

            set {

                // Zero is refused, which matches the getter's treatment of 0 as "no width set".
                if (this.primitive.HatchWidth != value && value != 0) {
                    this.Backup();
                    
                    this.primitive.HatchWidth = value;
                }
            }
        }

        /// <summary>
        /// 描画属性（Fillなど）
        /// </summary>
        public override PaintFlags Paint {

            get {

                PaintFlags result;

                result = this.primitive.Paint;

                GC.KeepAlive(this);    
                return result;
            }

            set {
                
                // Compare-then-Backup, as for the other attributes.
                if (this.primitive.Paint == value) {
                    GC.KeepAlive(this);    
                } else {
                    this.Backup();
                    
                    this.primitive.Paint = value;

                    GC.KeepAlive(this);    
                }
            }
        }

        /// <summary>
        /// CG表現色
        /// </summary>
        public override UInt32 CGColor {

            get {

                return this.primitive.CGColor;
            }
            
            set {
                
                // Same compare-then-Backup pattern for the colour used in shading.
                if (this.primitive.CGColor != value) {
                    this.Backup();
 
                    this.primitive.CGColor = value;
                }
            }
        }

        /// <summary>
        /// 底敷を継承して使用する？
        /// </summary>
        public override bool UsedBaseFloor {

            [return: MarshalAs(UnmanagedType.U1)]
            get {

                // There is no setter: the answer follows IsModel from the base class.
                return this.IsModel;
            }
        }

        /// <summary>
        /// 円筒体の上部を隠す
        /// </summary>
        public bool HideShapeOfUpper {   // やわらか物体

            [return: MarshalAs(UnmanagedType.U1)]
            get {

                return this.primitive.HideShapeOfUpper;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set {

                // Compares through the getter, so this is the same value that is stored on the
                // primitive.
                if (this.HideShapeOfUpper != value) {
                    this.Backup();

                    this.primitive.HideShapeOfUpper = value;
                }
            }
        }

        /// <summary>
        /// 円筒体の下部を隠す
        /// </summary>
        public bool HideShapeOfLower {   // やわらか物体

            [return: MarshalAs(UnmanagedType.U1)]
            get {

                return this.primitive.HideShapeOfLower;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set {

                // Same as HideShapeOfUpper, for the lower end.
                if (this.HideShapeOfLower != value) {
                    this.Backup();

                    this.primitive.HideShapeOfLower = value;
                }
            }
        }

        /// <summary>
        /// 半径
        /// 底側に制限
        /// </summary>
        public double Radius {    // やわらか物体

            get {
                
                return this.primitive.ShapeOfLower.Radius;
            }
            
            set {

                // The value is rounded before the comparison, so inputs that round to the current
                // radius cause no Backup. Only the lower radius changes and RadiusOfPass stays, so
                // Swell shifts by the difference; SetParameter restores Swell afterwards.
                value = Calc.RoundEntity(value);
                
                if (this.primitive.ShapeOfLower.Radius != value) {
                    this.Backup();
                    
                    this.primitive.ShapeOfLower.Radius = value;
                }
            }
        }

        /// <summary>
        /// 直径
        /// 底側に制限
        /// </summary>
        public double Diameter {    // やわらか物体

            get {
                
                // Always exactly twice the lower radius; there is no separate stored diameter.
                return this.primitive.ShapeOfLower.Radius * 2d;
            }
            
            set {

                value = Calc.RoundEntity(value);
                
                // Rounding is applied to the diameter before halving. For example, 10 becomes a
                // lower radius of 5. As with Radius, RadiusOfPass is not adjusted here.
                double r = value * 0.5;
                if (this.primitive.ShapeOfLower.Radius != r) {
                    this.Backup();
                    
                    this.primitive.ShapeOfLower.Radius = r;
                }
            }
        }

        /// <summary>
        /// Pass側半径
        /// </summary>
        public double RadiusOfPass {

            get {
                
                return this.primitive.RadiusOfPass;
            }
            
            set {

                // RadiusOfPass is stored independently, so Swell is recomputed from it on every
                // read.
                value = Calc.RoundEntity(value);
                
                if (this.RadiusOfPass != value) {
                    this.Backup();
                    
                    this.primitive.RadiusOfPass = value;
                }
            }
        }

        /// <summary>
        /// 高さ
        /// </summary>
        public double Depth {    // やわらか物体

            get {
                
                return this.primitive.Depth;
            }
            
            set {   // 高さ

                // Rounded first, so a value that rounds to the current depth is a no-op.
                value = Calc.RoundEntity(value);
                
                if (this.primitive.Depth != value) {
                    this.Backup();

                    // basePointの位置保護
                    Math.Point r = this.BasePoint;
                    
                    this.primitive.Depth = value;
                    
                    this.BasePoint = r;
                }
            }
        }

        /// <summary>
        /// 膨らみ
        /// </summary>
        public double Swell {   // やわらか物体

            get {
                
                ValleLia.Primitives.CylinderBarrel ci = this.primitive;

                // Derived, not stored: pass radius minus lower radius. For example, a pass radius
                // of 6 and a lower radius of 5 give 1; a pass radius smaller than the lower radius
                // gives a negative swell.
                return ci.RadiusOfPass - ci.ShapeOfLower.Radius;
            }
            
            set {

                value = Calc.RoundEntity(value);
                
                // Compared after rounding against the derived value, so equal swells cause no
                // Backup.
                if (this.Swell != value) {
                    this.Backup();
                    
                    ValleLia.Primitives.CylinderBarrel ci = this.primitive;

                    // Swell is applied by moving only RadiusOfPass; the lower radius is left
                    // alone. For example, a radius of 5 with a swell of 2 gives a pass radius of
                    // 7.
                    ci.RadiusOfPass = ci.ShapeOfLower.Radius + value;
                }
            }
        }

        /// <summary>
        /// ArrangeBase機能
        /// </summary>
        public int ArrangeBaseID {

            get {

                return this.arrangeBaseID;
            }
            
            set {

                // Changing the ID moves no geometry. It only changes which point BasePoint reports
                // and writes to from now on.
                if (this.arrangeBaseID != value) {
                    this.Backup();

                    this.arrangeBaseID = value;
                }
            }
        }
        /// <summary>
        /// BasePoint
        /// </summary>
        public override Math.Point BasePoint {

            get {

                // IDs 0, 1 and 2 select lower center, upper center and their midpoint. Any other
                // value falls through to the lower center below.
                switch (this.ArrangeBaseID) {
                
                    // 下の底面の中心点
                    case 0:

                        return this.CenterPointOfLower;
                    
                    // 上の底面の中心点
                    case 1:
                        return this.CenterPointOfUpper;
                    
                    // 中心
                    case 2: {

                        Math.Point p1 = this.CenterPointOfLower;
                        Math.Point p2 = this.CenterPointOfUpper;

                        // The midpoint of the two face centers. For example, (0,0,0) and (0,0,10)
                        // give (0,0,5).
                        Math.Point result = (p1 + p2) / 2d;

                        GC.KeepAlive(this);
                        return result;
                    }
                }

                GC.KeepAlive(this);
                // Fallback for IDs outside 0..2: the lower center.
                return this.CenterPointOfLower;
            }

            set {

                // Comparing with the current BasePoint avoids a Backup when nothing would move.
                if (this.BasePoint == value) {
                    
                    GC.KeepAlive(this);

                } else {
                    this.Backup();

                    // Every case translates the body by setting only the lower center. The upper
                    // and pass circles follow from it, so radius and depth are untouched. An ID
                    // outside 0..2 matches no case here.
                    switch (this.ArrangeBaseID) {
                    
                        // 下の底面の中心点
                        case 0:
                            this.primitive.ShapeOfLower.Center = value;
                            break;
                        
                        // 上の底面の中心点
                        case 1: {
                            Math.Point r1;

                            Math.Point p1 = this.CenterPointOfLower;
                            // The offset from lower to upper center is subtracted so the upper
                            // center lands on value. For example, an offset of (0,0,10) and a
                            // value of (5,5,20) put the lower center at (5,5,10).
                            Math.Point r2 = (this.CenterPointOfUpper - p1);      // 円筒体の重心点の差分
                            
                            r1 = value - r2;

                            this.primitive.ShapeOfLower.Center = r1;

                            break;
                        }
                        
                        // 中心
                        case 2: {

                            Math.Point r2;

                            Math.Point p1 = this.CenterPointOfLower;
                            // Half the lower-to-upper offset is removed, so the midpoint lands on
                            // value. With an offset of (0,0,10) and a value of (0,0,5), the lower
                            // center becomes (0,0,0).
                            Math.Point r3 = (this.CenterPointOfUpper - p1) / 2d;      // 円筒体の重心点の差分
                            
                            r2 = value - r3;

                            this.primitive.ShapeOfLower.Center = r2;

                            break;
                        }
                    }

                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// ＬＡＤＳ用 円筒体は底面と上面をもつので、現在地が使えない
        /// 
        /// 楕円体が上から移動してきたときの貫通を防ぐために使用する
        /// （最下点を底面の一番下の点にしてしまうので、CenterPointで代替する）
        /// </summary>
        public Math.Point CenterPoint {

            get {

                // Returns the pass circle's center, the same point as CenterPointOfPass. It is
                // exposed under its own "CenterPoint" key for search points and MeasureMove.
                Math.Circle c = this.primitive.ShapeOfPass;
                Math.Point result = c.Center;

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 中心点
        /// </summary>
        public Math.Point CenterPointOfLower {    // やわらか物体

            get {

                return this.primitive.ShapeOfLower.Center;
            }

            set {   // CenterPointOfLower

                // IsNear, not exact equality, decides the no-op, so tiny differences do not
                // trigger a Backup or a move.
                if (this.CenterPointOfLower.IsNear(value)) {
                    GC.KeepAlive(this);
                } else {
                    this.Backup();
                    
                    Math.Point r;

                    // Centerの差分
                    r = value - this.CenterPointOfLower;
                    
                    // 座標移動
                    Math.Point result = this.BasePoint + r;
                    
                    this.BasePoint = result;

                    GC.KeepAlive(this);    
                }
            }
        }

        /// <summary>
        /// 右点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point RightPointOfLower {    // やわらか物体

            get {

                // Edge indices 0 to 3 are the right, top, left and bottom points of the lower
                // circle. The names here and the search-point keys depend on this order.
                Math.Point result = this.primitive.ShapeOfLower.get_Edge(0); 

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 上点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point TopPointOfLower {    // やわらか物体

            get {

                Math.Point result = this.primitive.ShapeOfLower.get_Edge(1); 

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 左点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point LeftPointOfLower {    // やわらか物体

            get {

                Math.Point result = this.primitive.ShapeOfLower.get_Edge(2); 

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 下点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point BottomPointOfLower {   // やわらか物体

            get {

                Math.Point result = this.primitive.ShapeOfLower.get_Edge(3); 

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 右上点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point RightTopPointOfLower {    // やわらか物体

            get {
                
                // The diagonal points use GetPointInCircumference with 45, 135, 225 and 315
                // instead of edge indices.
                Math.Point result = this.primitive.ShapeOfLower.GetPointInCircumference(45d);

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 左上点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point LeftTopPointOfLower {    // やわらか物体

            get {
                
                Math.Point result = this.primitive.ShapeOfLower.GetPointInCircumference(135d);

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 左下点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point LeftBottomPointOfLower {    // やわらか物体

            get {
                
                Math.Point result = this.primitive.ShapeOfLower.GetPointInCircumference(225d);

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 右下点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point RightBottomPointOfLower {    // やわらか物体

            get {
                
                Math.Point result = this.primitive.ShapeOfLower.GetPointInCircumference(315d);

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 指定位置を返します
        /// 
        /// LADS用
        /// </summary>
        public Math.Point get_OnLineCircumOfLower(double angle) {

            // Any angle is passed straight through. GetParameter supplies it from the bracketed
            // part of an "OnLineOfLower" name.
            Math.Point result = this.primitive.ShapeOfLower.GetPointInCircumference(angle);
            
            GC.KeepAlive(this);    
            return result;
        }

        /// <summary>
        /// 中心点
        /// </summary>
        public Math.Point CenterPointOfUpper {

            get {

                // The upper circle is read from the primitive each time; it is never stored on
                // this entity.
                Math.Circle c = this.primitive.ShapeOfUpper;
                Math.Point result = c.Center;

                GC.KeepAlive(this);    
                return result;
            }

            set {   // CenterPointOfUpper

                // Same translate-through-BasePoint logic as CenterPointOfLower. Moving the upper
                // center moves the whole body, not just the top face.
                if (this.CenterPointOfUpper.IsNear(value)) {
                    GC.KeepAlive(this);
                } else {
                    this.Backup();
                    
                    Math.Point r;

                    // Centerの差分
                    r = value - this.CenterPointOfUpper;
                    
                    // 座標移動
                    Math.Point result = this.BasePoint + r;
                    
                    this.BasePoint = result;

                    GC.KeepAlive(this);    
                }
            }
        }

        /// <summary>
        /// 右点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point RightPointOfUpper {

            get {

                Math.Circle c = this.primitive.ShapeOfUpper;
                // Edge indices 0 to 3 on the upper circle, in the same right/top/left/bottom order
                // as the lower circle.
                Math.Point result = c.get_Edge(0);

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 上点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point TopPointOfUpper {

            get {
                
                Math.Circle c = this.primitive.ShapeOfUpper;
                Math.Point result = c.get_Edge(1);

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 左点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point LeftPointOfUpper {

            get {

                Math.Circle c = this.primitive.ShapeOfUpper;
                Math.Point result = c.get_Edge(2);

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 下点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point BottomPointOfUpper {

            get {
                
                Math.Circle c = this.primitive.ShapeOfUpper;
                Math.Point result = c.get_Edge(3);

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 右上点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point RightTopPointOfUpper {

            get {
                
                Math.Circle c = this.primitive.ShapeOfUpper;
                // Diagonal points on the upper circle use the same four angles as on the lower
                // circle.
                Math.Point result = c.GetPointInCircumference(45d);

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 左上点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point LeftTopPointOfUpper {

            get {
                
                Math.Circle c = this.primitive.ShapeOfUpper;
                Math.Point result = c.GetPointInCircumference(135d);

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 左下点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point LeftBottomPointOfUpper {

            get {
                
                Math.Circle c = this.primitive.ShapeOfUpper;
                Math.Point result = c.GetPointInCircumference(225d);

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 右下点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point RightBottomPointOfUpper {

            get {
                
                Math.Circle c = this.primitive.ShapeOfUpper;
                Math.Point result = c.GetPointInCircumference(315d);

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 指定位置を返します
        /// 
        /// LADS用
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("OnLineCircumOfUpper")]
        public Math.Point this[double angle] {

            get {
                
                // IndexerName makes the indexer appear as OnLineCircumOfUpper instead of the
                // default Item. GetParameter uses it for "OnLineOfUpper" names.
                Math.Circle c = this.primitive.ShapeOfUpper;
                Math.Point result = c.GetPointInCircumference(angle);

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 中心点
        /// </summary>
        public Math.Point CenterPointOfPass {    // やわらか物体

            get {
                
                // The pass circle carries the swollen radius. Its points feed the pass trackers
                // and search points.
                Math.Circle c = this.primitive.ShapeOfPass;
                Math.Point result = c.Center;

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 右点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point RightPointOfPass {

            get {

                Math.Circle c = this.primitive.ShapeOfPass;
                // Edge indices 0 to 3 on the pass circle, in the same order as the faces.
                Math.Point result = c.get_Edge(0);

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 上点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point TopPointOfPass {

            get {
                
                Math.Circle c = this.primitive.ShapeOfPass;
                Math.Point result = c.get_Edge(1);

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 左点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point LeftPointOfPass {

            get {

                Math.Circle c = this.primitive.ShapeOfPass;
                Math.Point result = c.get_Edge(2);

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 下点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point BottomPointOfPass {

            get {
                
                Math.Circle c = this.primitive.ShapeOfPass;
                Math.Point result = c.get_Edge(3);

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 右上点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point RightTopPointOfPass {

            get {
                
                Math.Circle c = this.primitive.ShapeOfPass;
                // Diagonal points on the pass circle, at the same four angles.
                Math.Point result = c.GetPointInCircumference(45d);

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 左上点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point LeftTopPointOfPass {

            get {
                
                Math.Circle c = this.primitive.ShapeOfPass;
                Math.Point result = c.GetPointInCircumference(135d);

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 左下点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point LeftBottomPointOfPass {

            get {
                
                Math.Circle c = this.primitive.ShapeOfPass;
                Math.Point result = c.GetPointInCircumference(225d);

                GC.KeepAlive(this);    
                return result;
            }
        }

        /// <summary>
        /// 右下点
        /// 
        /// LADS用
        /// </summary>
        public Math.Point RightBottomPointOfPass {

            get {
                
                Math.Circle c = this.primitive.ShapeOfPass;
                Math.Point result = c.GetPointInCircumference(315d);

                GC.KeepAlive(this);    
                return result;
            }
        }
        #endregion

        #region コード生成

        /// <summary>
        /// 円筒体全体の座標を返します
        /// </summary>
        private PointArray GetCylinderBarrelEdgePoints(Viewport viewport) {

            // Returns eight points in a fixed order. Indices 0 to 3 lie on the lower circle (the
            // Y-side point, X low side, opposite Y-side point, X high side). Indices 4 to 7 are
            // the same four points raised by Depth along the normal, so pairs (0,4), (1,5), (2,6),
            // (3,7) share a side. Only the lower radius is used; the swell is ignored.
            PointArray result = new PointArray();

            // X方向
            Math.Point m1;

            // Y方向
            Math.Point m2;
            Math.Point m3;
            Math.Point m4;
            Math.Point m5;
            Math.Point m6;
            Math.Point m7;
            Math.Point m8;

            // The normal is taken into view space so the X direction can be chosen relative to the
            // screen, then taken back into model space.
            Matrix r1 = viewport.TransformMatrix;

            // 変換座標系により、法線の方向を算出

            m1 = this.primitive.ShapeOfLower.Normal * r1;
            // The result of Vertical() on the view-space normal is used as the X direction across
            // the cylinder.
            m1 = m1.Vertical();

            // 戻す
            Matrix r2 = viewport.TransformReverseMatrix;
            // Back in model space, m1 can be scaled by the radius and added to model-space
            // centers.
            m1 *= r2;

            // X下側
            Math.Point r3 = m1 * this.primitive.ShapeOfLower.Radius;
            // Index 1 of the result: the X low side of the lower circle. CylinderBarrelStretch
            // takes it together with index 3.
            m3 = this.primitive.ShapeOfLower.Center - r3;

            // X上側
            Math.Point r4 = m1 * this.primitive.ShapeOfLower.Radius;
            m7 = this.primitive.ShapeOfLower.Center + r4;

            // Ｙ座標
            Math.Point r5 = this.primitive.ShapeOfLower.Normal * this.Depth;
            // Index 7: the X high side raised by Depth along the normal, paired with index 3.
            m4 = m7 + r5;

            // Ｙ座標
            Math.Point r6 = this.primitive.ShapeOfLower.Normal * this.Depth;
            // Index 5: the X low side raised by Depth, paired with index 1.
            m8 = m3 + r6;

            // ローカル座標
            Math.Point m9 = m1;
            // m1 is turned 90 degrees about the normal to give the second in-plane direction
            // (index 0 and index 2 sides).
            m9.RotateV(this.primitive.ShapeOfLower.Normal, 90d);

            Math.Point r9 = m9 * this.primitive.ShapeOfLower.Radius;
            m2 = this.primitive.ShapeOfLower.Center + r9;

            // 高さ付き4点返却

            // 上
            Math.Point r7 = this.primitive.ShapeOfLower.Normal * this.Depth;
            m5 = m2 + r7;

            m6 = this.primitive.ShapeOfLower.Center - r9;

            // 下
            Math.Point r8 = this.primitive.ShapeOfLower.Normal * this.Depth;
            Math.Point m10 = m6 + r8;

            // The order of these Add calls defines the indices that GetStretchType and
            // CylinderBarrelStretch depend on. Reordering them changes which sides are stretched.
            result.Add(m2);
            result.Add(m3);
            result.Add(m6);
            result.Add(m7);
            result.Add(m5);
            result.Add(m8);
            result.Add(m10);
            result.Add(m4);

            GC.KeepAlive(this);    
            return result;
        }

        /// <summary>
        /// ストレッチ用のタイプを取得します
        /// </summary>
        private Int32Collection GetStretchType(Viewport viewport, Boolean[] cornerFlag) {

            // The result holds at most one type when the method returns: 2 or 3 from a fully
            // selected face, or 0 or 1 from one selected side. Both sides selected yields an empty
            // list.
            Int32Collection result;

            result = new Int32Collection();

            // 四角に入っているかチェック
            if (cornerFlag.Length >= 8) {

                // Type 2 is chosen when all four lower points are inside; otherwise type 3 when
                // all four upper points are inside. The face check wins over the side checks
                // below.
                if (cornerFlag[0] && cornerFlag[1] && cornerFlag[2] && cornerFlag[3]) {

                    result.Add(2);

                } else if (cornerFlag[4] && cornerFlag[5] && cornerFlag[6] && cornerFlag[7]) {

                    result.Add(3);
                }
                    
                // 底上面が垂直投影されているか
                if (result.Count == 0) {

                    Double r;

                    // 円筒体の法線の角度を計算
                    Math.Point v1 = this.Normal;                 // 法線
                    Math.Point v2 = viewport.Normal;             // 視線方向

                    // Sides are only considered when the axis is close to lying across the view.
                    // For example, an axis perpendicular to the view direction gives 90 − 90 = 0,
                    // which is within ±45; an axis along the view gives 90 and is rejected.
                    r = 90d - v2.Angle(v1);
                    if (r > -45d && r < 45d) {

                        // 左右
                        if (cornerFlag[1] && cornerFlag[5]) {

                            result.Add(0);
                        }

                        // 前後
                        if (cornerFlag[3] && cornerFlag[7]) {

                            result.Add(1);
                        }
                    }
                }

                // Both sides inside would mean stretching in both directions at once, so neither
                // is applied and Stretch does nothing.
                if (result.Contains(0) && result.Contains(1)) {

                    result.Remove(0);
                    result.Remove(1);
                }
            }

            GC.KeepAlive(this);    
            return result;
        }

        /// <summary>
        /// ストレッチによる変形を行います
        /// </summary>
        private void CylinderBarrelStretch(StretchArg arg, PointArray solid, Int32Collection stretchTypes) {

            // 処理に入るのは、一つのみ

            foreach (int type in stretchTypes) {

                // Types 0 and 1 resize the radius; types 2 and 3 change the depth. Each case keeps
                // the unselected side or face where it was.
                switch (type) {
                    
                    // 左右
                    case 0:
                    case 1: {

                        // 広げるキー移動

                        Double nVal;

                        Math.Point minusPoint = solid[3];
                        // localVec points from side 3 towards side 1, across the cylinder in model
                        // space.
                        Math.Point spacePoint = solid[1] - minusPoint;
                        Math.Point localVec = spacePoint.UnitVector();

                        // Half of the stretch goes into the radius and half into moving the
                        // center. The selected side then moves the full amount and the opposite
                        // side stays. For example, a radius of 5 stretched by 4 toward side 1
                        // becomes a radius of 7 with the center moved 2 along localVec. For side 3
                        // (type 1) both signs are flipped.
                        Double keyLen = arg.GetStretchValue(localVec) / 2d;
                        if (type == 1) {
                            keyLen = -keyLen;
                        }

                        nVal = Radius + keyLen;

                        // A radius that would fall below 0.01 deletes the entity instead of
                        // producing a degenerate barrel, and no other change is made.
                        if (nVal < 0.01) {

                            this.Delete();

                            GC.KeepAlive(this);
                            return;
                        }

                        // 新件の半径を基に座標移動をさせる
                        Math.Point moveVec = (localVec * (nVal - Radius));

                        // The center shift is rounded before it is applied, as nVal is rounded
                        // further down.
                        moveVec.Round();

                        if (type == 1) {
                            moveVec = -moveVec;
                        }

                        // The center moves by the radius change toward the selected side. With
                        // type 1 the negation above turns it toward side 3.
                        this.primitive.ShapeOfLower.Center += moveVec;

                        nVal = Calc.Round(nVal);

                        ValleLia.Primitives.CylinderBarrel r = this.primitive;
                        // Computed before the lower radius is overwritten so Swell is kept. For
                        // example, radius 5 and pass 6 with nVal 7 give a pass radius of 8.
                        r.RadiusOfPass = nVal - r.ShapeOfLower.Radius + r.RadiusOfPass;

                        this.primitive.ShapeOfLower.Radius = nVal;
                        break;
                    }

                    // 上下
                    case 2:
                    case 3: {

                        // 高さを変更する

                        Double nVal;
                        Math.Point offset;

                        Math.Point p1 = this.CenterPointOfUpper;             // 上点 
                        Math.Point p2 = this.CenterPointOfLower;             // 下点
                        // localVec points from the upper center to the lower center, along the
                        // negative normal.
                        Math.Point r1 = p2 - p1;                             // 上点から下点へのベクトル
                        Math.Point localVec = r1.UnitVector();               // ローカル座標

                        // The full stretch along the axis becomes the depth change. Type 3 (upper
                        // face selected) flips the sign, because moving the top against localVec
                        // lengthens the body.
                        Double keyLen = arg.GetStretchValue(localVec);
                        if (type == 3) {
                            keyLen = -keyLen;
                        }

                        // 底上面の移動先を取得する
                        nVal = this.Depth + keyLen;

                        // The depth is never allowed below twice |Swell|, the limit
                        // CheckParameters enforces. With a swell of 0 this still keeps depth from
                        // going negative.
                        if (nVal < (System.Math.Abs(this.Swell) * 2d)) {

                            nVal = System.Math.Abs(this.Swell) * 2d;
                        }

                        if (type == 2) {

                            // With the lower face selected the lower center is moved so the upper
                            // face stays. For example, depth 10 stretched to 13 moves the lower
                            // center 3 against the normal.
                            offset = this.Normal * (this.Depth - nVal);
                            offset.Round();

                            this.primitive.ShapeOfLower.Center += offset;
                        }

                        nVal = Calc.Round(nVal);

                        this.primitive.Depth = nVal;
                        break;
                    }
                }
            }

            GC.KeepAlive(this);
        }

        #endregion

		#region インスペクト情報
        // メソッド

        // 種別を返します
        public override String EntityType {
            get {
                // The type key is a fixed string used as this entity's type identifier.
                return "General.CylinderBarrel.CylinderBarrel";
            }
        }
        #endregion

		#region ファイル入出力
        // メソッド

        public override DbEntity Clone() {

            // A fresh instance with its own primitive; Copy then fills that primitive in place, so
            // clone and source share no primitive.
            CylinderBarrel result = new CylinderBarrel();
            
            result.Copy(this);

            return result;
        }

        public override void Copy(DbEntity sourceEntity) {

            // Base fields are copied for any source type. The primitive and ArrangeBaseID are
            // copied only when the source is also a CylinderBarrel.
            base.Copy(sourceEntity);

            CylinderBarrel source = sourceEntity as CylinderBarrel;

            if (source != null) {

                // 本体
                this.primitive.Copy(source.primitive);

                this.arrangeBaseID = source.arrangeBaseID;
            }
        }

        /// <summary>
        /// 自身の属性を読み込みます
        /// </summary>
        public override void Read(DictionaryReader reader) {

            // 現在の底敷名称取得
            String baseFloorName = null;
            // The base floor name is read and stored before base.Read runs, and the primitive and
            // ArrangeBaseID after it.
            reader.ReadString("BaseFloorName", ref baseFloorName);
            
            this.baseFloor = baseFloorName;


            base.Read(reader);

            // 本体情報の読込
            this.primitive.Read(reader, "");

            reader.ReadInt32("ArrangeBaseID", ref this.arrangeBaseID);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 自身の属性を書き込みます
        /// </summary>
        public override void Write(DictionaryWriter writer) {
            
            // Writes base data, then the primitive, then the base floor name and ArrangeBaseID
            // under their own keys, matching the keys Read looks for.
            base.Write(writer);

            // 本体情報の書き込み
            this.primitive.Write(writer, "");

            writer.WriteString("BaseFloorName", this.baseFloor);
            writer.WriteInt32("ArrangeBaseID", this.arrangeBaseID);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 外部参照のパラメータ情報を取得する。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean GetParameter(String name, ref String value) {

            // The base class gets the first chance; only names it does not handle reach the keys
            // below.
            if (base.GetParameter(name, ref value)) {
                return true;        
            }

            // Matching is done on the normalized key, so names carrying a bracketed argument such
            // as "OnLineOfLower(...)" still reach the branches at the end.
            String key = StringConvert.GetParameterName(name);

            if(key == "Normal") {
                // 設計
                value = this.Normal.ToString();
            } else if(key == "Vector") {
                value = this.Vector.ToString();
            } else if(key == "YVector") {
                value = this.YVector.ToString();
            } else if (key == "PenColor") {
                value = this.PenColor.ToString();
            } else if (key == "PenWidth") {
                value = this.PenWidth.ToString();
            } else if (key == "PenPattern") {
                value = this.PenPattern.ToString();
            } else if (key == "HatchStyleType") {
                value = this.HatchStyleType.ToString();
            } else if (key == "HatchPitch") {
                value = this.HatchPitch.ToString();
            } else if (key == "HatchWidth") {
                value = this.HatchWidth.ToString();
            } else if (key == "Paint") {
                value = this.Paint.ToString();
            } else if (key == "CGColor") {
                value = this.CGColor.ToString();
            } else if (key == "Radius") {
                // Shape values are rounded with the same RoundEntity used by their setters before
                // formatting.
                value = Calc.RoundEntity(this.Radius).ToString();
            } else if (key == "Diameter") {
                value = Calc.RoundEntity(this.Diameter).ToString();
            } else if(key == "Depth") {
                value = Calc.RoundEntity(this.Depth).ToString();
            } else if(key == "Swell") {
                value = Calc.RoundEntity(this.Swell).ToString();
            } else if(key == "HideShapeOfLower") {
                // 表示
                value = this.HideShapeOfLower.ToString();
            } else if(key == "HideShapeOfUpper") {
                value = this.HideShapeOfUpper.ToString();
            } else if(key == "ArrangeBaseOfCylinder") {
                // 抽象化
                value = this.ArrangeBaseID.ToString();
            } else if(key == "BasePoint") {
                // 参照
                value = this.BasePoint.ToString();
            } else if(key == "CenterPoint") {
                
                // These point keys match the names given to the search points, which lets
                // MeasureMove turn a picked point name back into coordinates.
                value = this.CenterPoint.ToString();
            } else if(key == "CenterPointOfLower") {
                
                value = this.CenterPointOfLower.ToString();
            } else if (key == "RightPointOfLower") {

                value = this.RightPointOfLower.ToString();
            } else if (key == "TopPointOfLower") {

                value = this.TopPointOfLower.ToString();
            } else if (key == "LeftPointOfLower") {

                value = this.LeftPointOfLower.ToString();
            } else if (key == "BottomPointOfLower") {

                value = this.BottomPointOfLower.ToString();
            } else if (key == "RightTopPointOfLower") {
                
                value = this.RightTopPointOfLower.ToString();
            } else if (key == "LeftTopPointOfLower") {
                
                value = this.LeftTopPointOfLower.ToString();
            } else if (key == "LeftBottomPointOfLower") {
                
                value = this.LeftBottomPointOfLower.ToString();
            } else if (key == "RightBottomPointOfLower") {
                
                value = this.RightBottomPointOfLower.ToString();
            } else if (key == "CenterPointOfUpper") {
                
                value = this.CenterPointOfUpper.ToString();
            } else if (key == "RightPointOfUpper") {

                value = this.RightPointOfUpper.ToString();
            } else if (key == "TopPointOfUpper") {

                value = this.TopPointOfUpper.ToString();
            } else if (key == "LeftPointOfUpper") {

                value = this.LeftPointOfUpper.ToString();
            } else if (key == "BottomPointOfUpper") {

                value = this.BottomPointOfUpper.ToString();
            } else if (key == "RightTopPointOfUpper") {
                
                value = this.RightTopPointOfUpper.ToString();
            } else if (key == "LeftTopPointOfUpper") {
                
                value = this.LeftTopPointOfUpper.ToString();
            } else if (key == "LeftBottomPointOfUpper") {
                
                value = this.LeftBottomPointOfUpper.ToString();
            } else if (key == "RightBottomPointOfUpper") {
                
                value = this.RightBottomPointOfUpper.ToString();
            } else if (key == "CenterPointOfPass") {
                
                value = this.CenterPointOfPass.ToString();
            } else if (key == "RightPointOfPass") {

                value = this.RightPointOfPass.ToString();
            } else if (key == "TopPointOfPass") {

                value = this.TopPointOfPass.ToString();
            } else if (key == "LeftPointOfPass") {

                value = this.LeftPointOfPass.ToString();
            } else if (key == "BottomPointOfPass") {

                value = this.BottomPointOfPass.ToString();
            } else if (key == "RightTopPointOfPass") {
                
                value = this.RightTopPointOfPass.ToString();
            } else if (key == "LeftTopPointOfPass") {
                
                value = this.LeftTopPointOfPass.ToString();
            } else if (key == "LeftBottomPointOfPass") {
                
                value = this.LeftBottomPointOfPass.ToString();
            } else if (key == "RightBottomPointOfPass") {
                
                value = this.RightBottomPointOfPass.ToString();
            } else {

                // Bracketで()の中に入っている文字列は、検索対象のおもて面のアングルとする

                Double index = StringConvert.GetParameterBracketToDouble(name, 0);
                if (key == "OnLineOfLower") {
                    
                    Math.Point location = this.get_OnLineCircumOfLower(index);
                    value = location.ToString();
                } else if (key == "OnLineOfUpper") {
                    
                    Math.Point location = this[index];
                    value = location.ToString();
                } else {
                    // Unknown keys report false and leave value as it was passed in.
                    GC.KeepAlive(this);    
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// 外部参照のパラメータ情報を設定する
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean SetParameter(String name, String value) {

            // The base class handles its names first. Matching here uses the raw name, not the
            // normalized key that GetParameter uses.
            if (base.SetParameter(name, value)) {
                return true; 
            }

            // Vector, YVector and the point keys other than BasePoint and the two face centers
            // have no branch, so they cannot be set by name.
            if (name == "Normal") {
                // 設計
                Math.Point normal = Math.Point.Parse(value);
                this.Normal = normal;
            } else if (name == "PenColor") {
                this.PenColor = StringConvert.ToInt16(value);
            } else if (name == "PenWidth") {
                this.PenWidth = StringConvert.ToInt16(value);
            } else if (name == "PenPattern") {
                this.PenPattern = StringConvert.ToInt16(value);
            } else if (name == "HatchStyleType") {
                this.HatchStyleType = StringConvert.ToInt16(value);
            } else if (name == "HatchPitch") {
                this.HatchPitch = StringConvert.ToSingle(value);
            } else if (name == "HatchWidth") {
                this.HatchWidth = StringConvert.ToInt16(value);
            } else if (name == "Paint") {
                this.Paint = StringConvert.ToEnum<PaintFlags>(value);
            } else if (name == "CGColor") {
                this.CGColor = StringConvert.ToUInt32(value);
            } else if (name == "Radius") {

                // Swell is saved and restored so the pass radius follows the new radius. For
                // example, radius 5 and pass 6 (swell 1) set to radius 8 end with pass 9.
                Double r = this.Swell;

                this.Radius = StringConvert.ToDouble(value);
                this.Swell = r;
            } else if (name == "Diameter") {

                // Same as Radius: the diameter changes and Swell is restored, so the pass radius
                // moves by half the diameter change.
                Double r = this.Swell;

                this.Diameter = StringConvert.ToDouble(value);
                this.Swell = r;
            } else if(name == "Depth") {
                // Depth goes through its setter, so the point selected by ArrangeBaseID stays
                // fixed.
                this.Depth = StringConvert.ToDouble(value);
            } else if(name == "Swell") {
                this.Swell = StringConvert.ToDouble(value);
            } else if(name == "HideShapeOfLower") {
                // 表示
                this.HideShapeOfLower = StringConvert.ToBoolean(value);
            } else if(name == "HideShapeOfUpper") {
                this.HideShapeOfUpper = StringConvert.ToBoolean(value);
            } else if(name == "ArrangeBaseOfCylinder") {
                // 抽象化
                this.ArrangeBaseID = StringConvert.ToInt32(value);
            } else if(name == "BasePoint") {
                // 参照
                Math.Point r3 = Math.Point.Parse(value);
                // The three placement keys each translate the whole body through the property
                // setters rather than resizing it.
                this.BasePoint = r3;
            } else if(name == "CenterPointOfLower") {
                Math.Point r3 = Math.Point.Parse(value);
                this.CenterPointOfLower = r3;
            } else if(name == "CenterPointOfUpper") {
                Math.Point r3 = Math.Point.Parse(value);
                this.CenterPointOfUpper = r3;
            } else {
                GC.KeepAlive(this);    
                return false;
            }

            return true;
        }

        /// <summary>
        /// 矛盾のないエンティティか
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean CheckParameters(StringCollection errs) {

            // Every check runs even after one fails, so errs collects all messages. errs may be
            // null when only the result is needed.
            Boolean pass = true;

            if (this.Radius < 0.01) {
                pass = false;

                if (errs != null) {
                    errs.Add("直径、もしくは半径に0以下の数値は指定できません");
                }
            }
            if (this.Depth < 0.01) {
                pass = false;

                if (errs != null) {
                    errs.Add("高さに0以下の数値は指定できません");
                }
            }
            
            if (this.RadiusOfPass < 0.01) {
                pass = false;

                if (errs != null) {
                    errs.Add("膨らみと半径の関係は、膨らみ+半径が0以上である必要があります");
                }
            }

            // The depth must be at least twice |Swell|. For example, depth 4 with a swell of 3
            // gives 6 > 4 and fails.
            Double r1 = System.Math.Abs(this.Swell * 2d);
            if (r1 > this.Depth) {

                pass = false;

                if (errs != null) {
                    errs.Add("膨らみと高さの関係は、高さが膨らみの2倍以上である必要があります");
                }
            }
            
            // With the named debug switch on, a failing entity is recoloured through the PenColor
            // setter, which can call Backup, and then reported as passing.
            if (Application.Debug && Application.get_Debug("CheckParametersPass") && !pass) {

                Application.Message.Debug("CheckParametersPass", "CheckParametersErr:CylinderBarrel");
                this.PenColor = 1;

                pass = true;
            }

            return pass;
        }

        /// <summary>
        /// 他のエンティティを参照するために必要なエンティティのプロパティ名のリストを取得する
        /// </summary>
        public override StringCollection GetParameterNamesOfParameterLink() {

            // The link list offers CenterPointOfLower and CenterPointOfUpper but not BasePoint,
            // Normal or Vector, while GetPropertyIDs lists the reverse set of Geometry entries.
            StringCollection result = base.GetParameterNamesOfParameterLink();

            result.Add("Design.PenColor");              // 線色
            result.Add("Design.PenWidth");              // 線幅
            result.Add("Design.PenPattern");            // 線模様
            result.Add("Design.HatchStyleType");        // ハッチスタイル種別
            result.Add("Design.HatchPitch");            // ハッチピッチ
            result.Add("Design.HatchWidth");            // ハッチ線幅
            result.Add("Design.Paint");                 // 描画属性
            result.Add("Design.CGColor");               // CG表現色

            result.Add("Shape.Diameter");
            result.Add("Shape.Radius");
            result.Add("Shape.Depth");
            result.Add("Shape.Swell");                  // 膨らみ

            result.Add("Display.HideShapeOfLower");
            result.Add("Display.HideShapeOfUpper");

            result.Add("Geometry.ArrangeBaseOfCylinder");
            result.Add("Geometry.CenterPointOfLower");         // 中心点
            result.Add("Geometry.CenterPointOfUpper");         // 中心点

            GC.KeepAlive(this);    
            return result;
        }

        /// <summary>
        /// 現在保持しているプロパティIDのリストを返す
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg) {
            
            StringCollection result;

            // Entries are appended to the base list, so the base class's IDs come first.
            result = base.GetPropertyIDs(arg);

            // 設計
            result.Add("Design.PenColor");
            result.Add("Design.PenWidth");
            result.Add("Design.PenPattern");
            result.Add("Design.HatchStyleType");
            result.Add("Design.HatchPitch");
            result.Add("Design.HatchWidth");
            result.Add("Design.Paint");
            result.Add("Design.CGColor");

            // 形状
            result.Add("Shape.Diameter");
            result.Add("Shape.Radius");
            result.Add("Shape.Depth");
            result.Add("Shape.Swell");

            // 表示
            result.Add("Display.HideShapeOfLower");
            result.Add("Display.HideShapeOfUpper");

            // 配置
            result.Add("Geometry.ArrangeBaseOfCylinder");
            result.Add("Geometry.BasePoint");
            result.Add("Geometry.Normal");
            result.Add("Geometry.Vector");

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 特定のプロパティIDの状態を取得する
        /// </summary>
        public override DbEntity.PropertyState GetPropertyState(String propertyID) {

            DbEntity.PropertyState result = base.GetPropertyState(propertyID);
            // Only IDs the base class leaves as None are decided here. IDs not listed below stay
            // None.
            if (result == PropertyState.None) {
                    
                // 本エンティティ固有のプロパティ
                if (propertyID == "Design.PenColor") {
                    result = PropertyState.Normal;
                } else if (propertyID == "Design.PenWidth") {
                    result = PropertyState.Normal;
                } else if (propertyID == "Design.PenPattern") {
                    result = PropertyState.Normal;
                } else if (propertyID == "Design.HatchStyleType") {
                    result = PropertyState.Normal;
                } else if (propertyID == "Design.HatchPitch") {
                    // Pitch and width are read-only while the style type is 0 or less, since no
                    // hatch is being drawn then.
                    result = this.HatchStyleType > 0 ? PropertyState.Normal : PropertyState.ReadOnly;
                } else if (propertyID == "Design.HatchWidth") {
                    result = this.HatchStyleType > 0 ? PropertyState.Normal : PropertyState.ReadOnly;
                } else if (propertyID == "Design.Paint") {
                    result = PropertyState.Normal;
                } else if (propertyID == "Design.CGColor") {
                    result = PropertyState.Normal;
                } 
                else if (propertyID == "Shape.Diameter") {
                    result = PropertyState.Normal;
                } else if (propertyID == "Shape.Radius") {
                    result = PropertyState.Normal;
                } else if (propertyID == "Shape.Depth") {
                    result = PropertyState.Normal;
                } else if (propertyID == "Shape.Swell") {
                    result = PropertyState.Normal;
                } 
                else if (propertyID == "Display.HideShapeOfLower") {
                    result = PropertyState.Normal;
                } else if (propertyID == "Display.HideShapeOfUpper") {
                    result = PropertyState.Normal;
                } 
                else if (propertyID == "Geometry.ArrangeBaseOfCylinder") {
                    result = PropertyState.Normal;
                } else if (propertyID == "Geometry.BasePoint") {
                    result = PropertyState.Normal;
                } else if (propertyID == "Geometry.Normal") {
                    // Normal and Vector are shown but read-only in the property list. SetParameter
                    // still accepts "Normal" by name.
                    result = PropertyState.ReadOnly;
                } else if (propertyID == "Geometry.Vector") {
                    result = PropertyState.ReadOnly;
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// DrawEntityを作る
        /// </summary>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface) {

            ValleLia.Primitives.Primitive target = this.primitive;

            DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
            // No basic draw entity means nothing to draw, and null is returned.
            if (drawEntity == null) { return null; }

            Boolean isClone = false;
            // In comparison mode an unpainted primitive is drawn from a clone with NO_FILL, so the
            // stored Paint flags are never changed by drawing.
            if (this.DrawingsComparison && target.Paint == PaintFlags.None) {
                isClone = true;
                target = target.Clone();

                target.Paint = PaintFlags.NO_FILL;
            }

            // チェック表示
            if (this.CheckMode) {

                // CheckMode reuses the clone if one was already made; otherwise it clones so the
                // stored pen colour is kept.
                if (!isClone) {
                    target = target.Clone();
                }

                Color color = base.GetDisplayCheckColor();
                target.SetPenColor(color);
            }

            target.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);

            GC.KeepAlive(this);
            return drawEntity;
        }

        /// <summary>
        /// ＬＡＤＳ機能情報を作成します
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface) {

            // Point names match GetParameter keys, so a picked point can later be resolved by name
            // in MeasureMove.
            SearchPoints result = new SearchPoints();

            // 底面１
            Math.Point p1 = this.CenterPointOfLower; 
            result.AddPoint("CenterPointOfLower", p1, drawingSurface);

            result.AddPoint("RightPointOfLower", this.RightPointOfLower, drawingSurface);
            result.AddPoint("LeftPointOfLower", this.LeftPointOfLower, drawingSurface);
            result.AddPoint("TopPointOfLower", this.TopPointOfLower, drawingSurface);
            result.AddPoint("BottomPointOfLower", this.BottomPointOfLower, drawingSurface);

            result.AddPoint("RightTopPointOfLower", this.RightTopPointOfLower, drawingSurface);
            result.AddPoint("LeftTopPointOfLower", this.LeftTopPointOfLower, drawingSurface);
            result.AddPoint("LeftBottomPointOfLower", this.LeftBottomPointOfLower, drawingSurface);
            result.AddPoint("RightBottomPointOfLower", this.RightBottomPointOfLower, drawingSurface);

            // 底面２
            Math.Point p2 = this.CenterPointOfUpper;  
            result.AddPoint("CenterPointOfUpper", p2, drawingSurface);

            result.AddPoint("RightPointOfUpper", this.RightPointOfUpper, drawingSurface);
            result.AddPoint("LeftPointOfUpper", this.LeftPointOfUpper, drawingSurface);
            result.AddPoint("TopPointOfUpper", this.TopPointOfUpper, drawingSurface);
            result.AddPoint("BottomPointOfUpper", this.BottomPointOfUpper, drawingSurface);

            result.AddPoint("RightTopPointOfUpper", this.RightTopPointOfUpper, drawingSurface);
            result.AddPoint("LeftTopPointOfUpper", this.LeftTopPointOfUpper, drawingSurface);
            result.AddPoint("LeftBottomPointOfUpper", this.LeftBottomPointOfUpper, drawingSurface);
            result.AddPoint("RightBottomPointOfUpper", this.RightBottomPointOfUpper, drawingSurface);

            // Pass側
            result.AddPoint("RightPointOfPass", this.RightPointOfPass, drawingSurface);
            result.AddPoint("LeftPointOfPass", this.LeftPointOfPass, drawingSurface);
            result.AddPoint("TopPointOfPass", this.TopPointOfPass, drawingSurface);
            result.AddPoint("BottomPointOfPass", this.BottomPointOfPass, drawingSurface);
            
            result.AddPoint("RightTopPointOfPass", this.RightTopPointOfPass, drawingSurface);
            result.AddPoint("LeftTopPointOfPass", this.LeftTopPointOfPass, drawingSurface);
            result.AddPoint("LeftBottomPointOfPass", this.LeftBottomPointOfPass, drawingSurface);
            result.AddPoint("RightBottomPointOfPass", this.RightBottomPointOfPass, drawingSurface);

            // The pass center is added once, under "CenterPoint", not under "CenterPointOfPass".
            Math.Point p3 = this.CenterPoint;
            result.AddPoint("CenterPoint", p3, drawingSurface);

            // 線上位置
            result.AddOnLine("OnLineOfLower", this.primitive.ShapeOfLower, drawingSurface);

            // 線上位置
            Math.Circle c = this.primitive.ShapeOfUpper;
            result.AddOnLine("OnLineOfUpper", c, drawingSurface);

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// トラッカ情報を作成します
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface) {

            Matrix matrix = drawingSurface.TransformMatrix;
            // Z near zero in view space means the axis lies in the view plane, so the circles are
            // seen edge-on.
            Math.Point planeCheck = this.Normal * matrix;

            Trackers result = new Trackers();

            if (Calc.IsNearZero(planeCheck.Z)) {

                // Edge-on view: two radius trackers for each of the lower (i = 0) and pass (i = 1)
                // circles, at both ends of the visible line.
                for(int i = 0; i < 2; ++i) {

                    Double r1;
                    Math.Point normal;
                    Math.Point centerPoint;
                    Math.Point targetPoint;
                    String identifier;

                    // 垂直投影
                    
                    if (i == 0) {
                        r1 = this.Radius;
                        targetPoint = this.CenterPointOfLower;
                    } else {
                        r1 = this.RadiusOfPass;
                        targetPoint = this.CenterPointOfPass;
                    }

                    // As in GetCylinderBarrelEdgePoints, the across-screen direction is derived in
                    // view space and brought back into model space.
                    Math.Point localVector = planeCheck.Vertical();
                    
                    // 変換座標系により、中心点の方向を算出
                    Matrix trsForm = drawingSurface.TransformReverseMatrix;
                    localVector *= trsForm;

                    Math.Point write = localVector * r1;
                    Math.Point point1 = targetPoint - write;

                    write = localVector * r1;
                    Math.Point point2 = targetPoint + write;

                    write = localVector;
                    write = -write;
                    
                    normal = this.Normal;
                    centerPoint = targetPoint;

                    if (i == 0) {
                        // Identifiers end in "Lower" or "Pass", which is how ModifyRadiusOfCircle
                        // picks the circle to resize.
                        identifier = "LeftPointOfLower";
                    } else {
                        identifier = "LeftPointOfPass";
                    }
                    Tracker tracker1 = base.CreateModifyRadiusOfCircleTracker(drawingSurface, identifier, point1, centerPoint, normal, write, r1, true, false);
                    result.Add(tracker1);

                    write = localVector;

                    normal = this.Normal;
                    centerPoint = targetPoint;

                    if (i == 0) {
                        identifier = "RightPointOfLower";
                    } else {
                        identifier = "RightPointOfPass";
                    }
                    Tracker tracker3 = base.CreateModifyRadiusOfCircleTracker(drawingSurface, identifier, point2, centerPoint, normal, write, r1, true, false);
                    result.Add(tracker3);
                }
            } else {

                // Face-on or oblique view: four radius trackers per circle, along ±Vector and
                // ±YVector.
                for(int i = 0; i < 2; ++i) {

                    Double r1;
                    Math.Point normal;
                    Math.Point centerPoint;
                    Math.Point write;
                    Math.Point targetPoint;
                    Math.Point edgePoint;
                    String identifier;

                    if (i == 0) {
                        r1 = this.Radius;
                        targetPoint = this.CenterPointOfLower;
                    } else {
                        r1 = this.RadiusOfPass;
                        targetPoint = this.CenterPointOfPass;
                    }

                    write = this.YVector;
                    
                    normal = this.Normal;
                    centerPoint = targetPoint;

                    if (i == 0) {
                        identifier = "TopPointOfLower";
                        edgePoint = this.TopPointOfLower;
                    } else {
                        identifier = "TopPointOfPass";
                        edgePoint = this.TopPointOfPass;
                    }
                    Tracker tracker1 = base.CreateModifyRadiusOfCircleTracker(drawingSurface, identifier, edgePoint, centerPoint, normal, write, r1);
                    result.Add(tracker1);

                    write = this.YVector * -1d;

                    normal = this.Normal;
                    centerPoint = targetPoint;

                    if (i == 0) {
                        identifier = "BottomPointOfLower";
                        edgePoint = this.BottomPointOfLower;
                    } else {
                        identifier = "BottomPointOfPass";
                        edgePoint = this.BottomPointOfPass;
                    }
                    Tracker tracker2 = base.CreateModifyRadiusOfCircleTracker(drawingSurface, identifier, edgePoint, centerPoint, normal, write, r1);
                    result.Add(tracker2);

                    write = this.Vector * -1d;

                    normal = this.Normal;
                    centerPoint = targetPoint;

                    if (i == 0) {
                        identifier = "LeftPointOfLower";
                        edgePoint = this.LeftPointOfLower;
                    } else {
                        identifier = "LeftPointOfPass";
                        edgePoint = this.LeftPointOfPass;
                    }
                    Tracker tracker3 = base.CreateModifyRadiusOfCircleTracker(drawingSurface, identifier, edgePoint, centerPoint, normal, write, r1);
                    result.Add(tracker3);

                    write = this.Vector;

                    normal = this.Normal;
                    centerPoint = targetPoint;

                    if (i == 0) {
                        identifier = "RightPointOfLower";
                        edgePoint = this.RightPointOfLower;
                    } else {
                        identifier = "RightPointOfPass";
                        edgePoint = this.RightPointOfPass;
                    }
                    Tracker tracker4 = base.CreateModifyRadiusOfCircleTracker(drawingSurface, identifier, edgePoint, centerPoint, normal, write, r1);
                    result.Add(tracker4);
                }
            }

            Math.Point normal3 = this.Normal;
            Math.Point centerPoint3 = this.CenterPointOfUpper;
            Math.Point targetPoint3 = this.CenterPointOfUpper;

            // Axis trackers change depth through ModifyOnAxis, which recognizes these two names.
            // The upper one points along the normal.
            Tracker trackerofAfter2 = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", targetPoint3, centerPoint3, normal3);
            result.Add(trackerofAfter2);

            // 底面トラッカは、新設する。
            centerPoint3 = this.Normal * -1d;

            Math.Point targetPoint5 = this.CenterPointOfLower;
            Math.Point targetPoint6 = this.CenterPointOfLower;

            Tracker trackerofAfter3 = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", targetPoint6, targetPoint5, centerPoint3);
            result.Add(trackerofAfter3);

            Math.Point v = this.Vector;
            Math.Point n = this.Normal;
            Math.Point basePoint = this.BasePoint;

            // 回転トラッカ
            Tracker tracker7 = base.CreateRotateTracker(drawingSurface, basePoint, base.GetRotateTrackerAngle(n, v, null));
            result.Add(tracker7);

            // 移動トラッカ
            Math.Point point3 = this.BasePoint;
            Tracker tracker8 = base.CreateMoveTracker(drawingSurface, point3);
            result.Add(tracker8);

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 点線情報を作成します
        /// </summary>
        public override HiddenEntity CreateHiddenEntity(
            IDrawingSurface drawingSurface, 
            float gap) {

            // No basic hidden entity means null, as in CreateDrawEntity.
            HiddenEntity hiddenEntity = base.CreateBasicHiddenEntity(drawingSurface, gap);
            if (hiddenEntity == null) { return null; }
            
            this.primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);

            GC.KeepAlive(this);
            return hiddenEntity;
        }
        /// <summary>
        /// レンダリング情報を作る
        /// </summary>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument) {

            ShadingEntity shadingEntity = base.CreateBasicShadingEntity(shadingDocument);
            if (shadingEntity == null) { return null; }

            // チェック表示
            if (this.CheckMode) {

                ValleLia.Primitives.Primitive target = this.primitive.Clone();

                Color color = base.GetDisplayCheckColor();
                target.SetCGColor(color);

                target.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);

            } else {

                this.primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
            }

            GC.KeepAlive(this);
            return shadingEntity;
        }

        /// <summary>
        /// 境界矩形を返す
        /// </summary>
        public override Box GetBoundingBox() {

            // The box comes from the primitive alone.
            Box result = this.primitive.GetBoundingBox();

            GC.KeepAlive(this);
            return result;
        }

		/// <summary>
        /// 基点等の要素が指定範囲に入っていたらTrue
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean IntersectsViewportClipBox(ViewportClipBox clipBox) {

            Boolean result;

            Math.Point p = this.BasePoint;
            // Only BasePoint is tested, so a body that crosses the clip box while its base point
            // lies outside reports false.
            result = clipBox.Intersects(p);

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 形状が近いか判定
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean IsNearShape(Entity entity) {

            // Any other entity type is never near.
            CylinderBarrel entity1 = entity as CylinderBarrel;
            if (entity1 == null) {
                return false;
            }

            ValleLia.Primitives.CylinderBarrel v1 = this.primitive;
            ValleLia.Primitives.CylinderBarrel v2 = entity1.primitive;

            // 外部参照の場合は、移動を行ってから
            if (this.IsExternal) {
                v1 = (ValleLia.Primitives.CylinderBarrel)v1.Clone();  
                Math.Point movPoint1 = this.ExternalBasePoint;
                v1.Move(movPoint1);
            }
            if (entity1.IsExternal) {
                v2 = (ValleLia.Primitives.CylinderBarrel)v2.Clone();  
                Math.Point movPoint2 = entity1.ExternalBasePoint;
                v2.Move(movPoint2);
            }

            // The primitives are compared with a tolerance of 0.001.
            if (!v1.IsNear(v2, 0.001)) {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 法線ベクトルを返します
        /// </summary>
        public override Math.Point GetInterferenceNormal() {
            
            return this.Normal;
        }

        /// <summary>
        /// ベクトルを返します
        /// </summary>
        public override Math.Point GetInterferenceVector() {
            
            return this.Vector;
        }
		#endregion

		#region IMove
        
        /// <summary>
        /// 移動します
        /// </summary>
        public virtual void Move(MoveArg arg) {

            this.Backup();

            // A pure translation of the primitive; radius and depth are unchanged.
            this.primitive.Move(arg.MoveVector);

            GC.KeepAlive(this);
        }

		#endregion

		#region IRotate
        
        /// <summary>
        /// 「回転」機能を実装する
        /// </summary>
        public virtual void Rotate(RotateArg arg) {

            this.Backup();

            // Moving the base point to the origin, rotating, then moving back makes the rotation
            // happen about arg.BasePoint instead of the origin.
            Math.Point pt1 = -arg.BasePoint;

            this.primitive.Move(pt1);
            
            this.primitive.Rotate(arg.RotateMatrix);

            this.primitive.Move(arg.BasePoint);

            GC.KeepAlive(this);
        }

		#endregion

		#region IScale
        
        /// <summary>
        /// 「拡縮」機能を実装する
        /// </summary>
        public virtual void Scale(ScaleArg arg) {

            this.Backup();

            // Same shift-apply-shift pattern as Rotate, so scaling is about arg.BasePoint.
            Math.Point pt1 = -arg.BasePoint;

            this.primitive.Move(pt1);

            this.primitive.Scale(arg.Scale);

            this.primitive.Move(arg.BasePoint);

            GC.KeepAlive(this);
        }

		#endregion

		#region IReverse
        
        /// <summary>
        /// 「鏡像」機能を実装する
        /// </summary>
        public virtual void Reverse(ReverseArg arg) {

            this.Backup();

            // Same shift-apply-shift pattern, so each mirrored axis passes through arg.BasePoint.
            Math.Point pt1 = -arg.BasePoint;

            this.primitive.Move(pt1);

            this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

            this.primitive.Move(arg.BasePoint);

            GC.KeepAlive(this);
        }
        
		#endregion

        #region IMeasure
        
        /// <summary>
        /// 他の点を指定して、近くにある円の半径や弧に座標を移動する
        /// 
        /// LADS対応
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual Boolean MeasureMove(MeasureArg arg) {

            Double r1 = 0d;
            Double r2 = 0d;

            // Measuring a point against itself is rejected before Backup is called.
            if (arg.BasePointName == arg.MovePointName) {
                GC.KeepAlive(this);
                return false;
            }

            String stringValue;

            // Backup is called before the names are resolved, so later early returns happen after
            // it.
            this.Backup();
            
            Math.Point p1;
            Math.Point p2;

            stringValue = null;

            // p2 is the fixed base point and p1 the point being moved, both resolved through the
            // same keys as the search points.
            if(!this.GetParameter(arg.BasePointName, ref stringValue)) {
                GC.KeepAlive(this);
                return false;
            }
            p2 = Math.Point.Parse(stringValue);

            if(!this.GetParameter(arg.MovePointName, ref stringValue)) {
                GC.KeepAlive(this);
                return false;
            }
            p1 = Math.Point.Parse(stringValue);

            // OfLower、OfUpper、OfPassいずれかのみ

            // 始点から
            if (arg.BasePointLabel.EndsWith("OfLower") &&
                arg.MovePointLabel.EndsWith("OfLower")) {

                Math.Circle circle = this.primitive.ShapeOfLower;

                // The arg adjusts a copy of the lower circle; false leaves the primitive
                // untouched.
                if (!arg.MeasureMoveCircle(ref circle, p2, p1)) {
                    GC.KeepAlive(this);        
                    return false;
                }

                ValleLia.Primitives.CylinderBarrel targetPrimitive = this.primitive;

                // The radius change is added to RadiusOfPass before the lower radius is replaced,
                // so Swell is kept.
                Double swell = circle.Radius - Radius;
                targetPrimitive.RadiusOfPass += swell;

                ValleLia.Primitives.CylinderBarrel cb = this.primitive; 
                cb.ShapeOfLower.Radius = circle.Radius;
                cb.ShapeOfLower.Center = circle.Center;

            } else if (arg.BasePointLabel.EndsWith("OfUpper") &&
                        arg.MovePointLabel.EndsWith("OfUpper")) {

                Math.Circle circle = this.primitive.ShapeOfUpper;

                if (!arg.MeasureMoveCircle(ref circle, p2, p1)) {
                    GC.KeepAlive(this);        
                    return false;
                }

                ValleLia.Primitives.CylinderBarrel targetPrimitive = this.primitive;

                Double swell = circle.Radius - Radius;

                // The upper circle has no radius of its own here, so the lower radius takes the
                // measured value and the pass radius shifts by the same amount.
                targetPrimitive.RadiusOfPass += swell;
                this.primitive.ShapeOfLower.Radius = circle.Radius;

                Math.Circle c = this.primitive.ShapeOfUpper;
                // The measured center offset is applied to the lower center, which moves the whole
                // body so the upper center lands where measured.
                Math.Point offset = circle.Center - c.Center;
                
                this.primitive.ShapeOfLower.Center += offset;

            } else if (arg.BasePointLabel.EndsWith("OfPass") &&
                        arg.MovePointLabel.EndsWith("OfPass")) {

                Math.Circle circle = this.primitive.ShapeOfPass;
                MeasureMoveOption option = new MeasureMoveOption();

                // The pass radius is limited to Radius ± Depth/2 so |Swell| stays within half the
                // depth. For example, radius 5 and depth 4 give 3 to 7.
                option.MinRadius = this.Radius - (this.Depth * 0.5);
                option.MaxRadius = this.Radius + (this.Depth * 0.5);

                if (!arg.MeasureMoveCircle(ref circle, p2, p1, option)) {
                    GC.KeepAlive(this);        
                    return false;
                }

                this.primitive.RadiusOfPass = circle.Radius;

                Math.Circle c = this.primitive.ShapeOfPass;
                Math.Point offset = circle.Center - c.Center;
                
                this.primitive.ShapeOfLower.Center += offset;

            } else if ((arg.BasePointLabel.EndsWith("OfLower") && 
                        arg.MovePointLabel.EndsWith("OfUpper")) || 
                (arg.BasePointLabel.EndsWith("OfUpper") && arg.MovePointLabel.EndsWith("OfLower"))) {

                Math.Circle c = this.primitive.ShapeOfLower;

                // r2 receives the new depth measured against the lower circle.
                if (!arg.MeasureMoveDepth(c, ref r2, p2, p1, false)) {
                    GC.KeepAlive(this);        
                    return false;
                }

                // When the moved point is on the lower face the lower center is shifted so the
                // upper face stays put.
                if (arg.MovePointLabel.EndsWith("OfLower")) {
                    Math.Point offset = this.Normal * (this.Depth - r2);
                    this.primitive.ShapeOfLower.Center += offset;
                }
                this.primitive.Depth = r2;
            } else if (arg.BasePointLabel.EndsWith("CenterPoint") &&
                        arg.MovePointLabel.StartsWith("CenterPointO") ||
                (arg.BasePointLabel.StartsWith("CenterPointO") &&
                arg.MovePointLabel.EndsWith("CenterPoint"))) {
                    
                // 底面と上面から中心点のため、底面を使用する
                Math.Circle c = this.primitive.ShapeOfLower;

                // r1 is measured from the middle, so it counts as half the depth.
                if (!arg.MeasureMoveDepth(c, ref r1, p2, p1, false)) {
                    GC.KeepAlive(this);        
                    return false;
                }

                // If the base is the middle point, the lower face moves by half the change so the
                // middle stays. For example, depth 10 and r1 7 give depth 14 with the lower center
                // moved 2 against the normal.
                if (arg.BasePointLabel.EndsWith("CenterPoint")) {

                    // 底面の移動調整を行う

                    Math.Point offset = this.Normal * ((this.Depth - (r1 * 2)) / 2);
                    this.primitive.ShapeOfLower.Center += offset;

                } else if(arg.BasePointLabel.EndsWith("OfUpper")) {

                    // 上面にくっついているような場合、底面を調整する

                    Math.Point offset = this.Normal * (this.Depth - (r1 * 2));
                    this.primitive.ShapeOfLower.Center += offset;
                }

                this.primitive.Depth = r1 * 2;
            } else {
                // Label pairs that mix the pass circle with a face, or other names, fall through
                // here.
                return false;
            }

            // 調整
            if(arg.BasePointLabel.EndsWith("OfPass") && 
                arg.MovePointLabel.EndsWith("OfPass")) {

                // 制限済み
            } else {

                // 膨らみが上限を超えたら、上限に合わせる
                if (this.RadiusOfPass > this.Radius + ((Double)(this.Depth * 0.5))) {
                    this.primitive.RadiusOfPass = this.Radius + ((Double)(this.Depth * 0.5));
                }
                // 膨らみが下限を下回ったら、下限に合わせる
                if (this.RadiusOfPass < this.Radius - ((Double)(this.Depth * 0.5))) {
                    this.primitive.RadiusOfPass = this.Radius - ((Double)(this.Depth * 0.5));
                }
                // パス側の半径が０以下になったら、強制的に０．０１を設定する
                if (this.RadiusOfPass < 0.01) {
                    this.primitive.RadiusOfPass = 0.01;
                }
            }

            return true;
        }
        #endregion

		#region ICreatePrimitiveList

		/// <summary>
        /// 保持するプリミティブのリストを作成して返す
        /// </summary>
        public virtual PrimitiveList CreatePrimitiveList() {
                
            PrimitiveList result = new PrimitiveList();
            // The list holds a clone, so callers cannot change this entity's primitive through it.
            result.Add(this.primitive.Clone());

            GC.KeepAlive(this);
            return result;
        }
        #endregion

        #region IModifyOnAxis
        /// <summary>
        /// 軸方向に高さを変更します
        /// </summary>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg) {

            // Backup is called even when the name matches neither tracker.
            this.Backup();

            if (arg.Name == "CenterPointOfUpper" || arg.Name == "CenterPointOfLower") {

                Double r;

                if (!arg.basePointIsCenter) {

                    Double nVal = arg.Value;

                    // 円筒体の高さを変更用の座標取得
                    r = Calc.GetAboveMinimumValue(false, this.Depth, nVal);

                    if (r < (System.Math.Abs(this.Swell) * 2d)) {
                        r = System.Math.Abs(this.Swell) * 2d;
                    }
    
                    // Dragging the lower face moves the lower center so the upper face stays.
                    // Dragging the upper face just changes the depth.
                    if (arg.Name == "CenterPointOfLower") { 

                        Math.Point offset = this.Normal * (this.Depth - r);
                        this.primitive.ShapeOfLower.Center += offset;
                    }

                } else {

                    // Basepointが中心なので、2倍にする
                    Double nVal = arg.Value * 2;

                    // 円筒体の高さを変更用の座標取得
                    r = Calc.GetAboveMinimumValue(false, this.Depth, nVal);

                    if (r < (System.Math.Abs(this.Swell) * 2d)) {
                        r = System.Math.Abs(this.Swell) * 2d;
                    }

                    Math.Point offset = this.Normal * ((this.Depth - r) * 0.5);
                    this.primitive.ShapeOfLower.Center += offset;
                }

                this.primitive.Depth = r;
            }
        }
        #endregion

		#region IModifyRadiusOfCircle
        /// <summary>
        /// 円の半径に対し、優先する半径を設定する
        /// </summary>
        public virtual void ModifyRadiusOfCircle(ModifyRadiusOfCircleArg arg) {

            this.Backup();

            // The radius is rounded the same way the Radius setter rounds it.
            Double r1 = Calc.RoundEntity(arg.Radius);

            if (arg.Name.EndsWith("Lower")) {

                Double r2;
                Double r3;

                ValleLia.Primitives.CylinderBarrel cb = this.primitive;             // 以前データ

                r2 = cb.ShapeOfLower.Radius;
                r3 = cb.RadiusOfPass;

                // A radius that would make the pass radius 0.01 or less is raised. For example,
                // radius 5 and pass 3 with a request of 1 give r1 = 2.01 and a pass radius of
                // about 0.01.
                if (((r1 - r2) + r3) <= 0.01) {

                    r1 = System.Math.Abs(r3 - r2) + 0.01;
                }

                // With the opposite point as base, the center moves along arg.Vector by the radius
                // change, less its part along the normal. The far edge stays put and the body does
                // not move along its axis.
                if (arg.IsBaseOppositePoint) {
                    Math.Point moveV1 = arg.Vector * (r1 - this.primitive.ShapeOfLower.Radius);
                    Math.Point moveV2 = this.primitive.ShapeOfLower.Normal * 
                               (Math.Point.Valvavan(this.primitive.ShapeOfLower.Normal, moveV1));

                    moveV1 -= moveV2;

                    this.primitive.ShapeOfLower.Center += moveV1;
                }

                ValleLia.Primitives.CylinderBarrel c = this.primitive;

                // Computed before the lower radius is replaced, so Swell is kept.
                Double swell = ((r1 - c.ShapeOfLower.Radius) + c.RadiusOfPass);
                c.RadiusOfPass = swell;

                this.primitive.ShapeOfLower.Radius = r1;

            } else if (arg.Name.EndsWith("Pass")) {

                Math.Point moveV1;
                Math.Point moveV2;

                // f is twice the requested swell. When it exceeds the depth, r1 is clamped to
                // Radius ± Depth/2. For example, radius 5 and depth 4 with a request of 8 give f 6
                // and r1 7.
                Double f = System.Math.Abs(r1 - this.primitive.ShapeOfLower.Radius) * 2d;

                ValleLia.Primitives.CylinderBarrel c1 = this.primitive;       // 以前データ
                
                // 膨らみを制限
                Double dp = c1.Depth;
                if (f > dp) {

                    Double r2 = c1.ShapeOfLower.Radius;

                    // 半径から補整品を出す
                    if (r1 < r2) {
                        
                        r1 = r2 - dp * 0.5;
                    } else {

                        r1 = (dp * 0.5) + r2;
                    }
                }

                if (arg.IsBaseOppositePoint) {
                    
                    // Same opposite-point shift as the Lower branch, using the pass radius change.
                    moveV1 = arg.Vector * (r1 - c1.RadiusOfPass);

                    // 法線ベクトルと逆（側面回転中心移動）法線ベクトルに平行して移動する
                    moveV2 = this.primitive.ShapeOfLower.Normal * 
                            Math.Point.Valvavan(this.primitive.ShapeOfLower.Normal, moveV1);

                    moveV1 -= moveV2;

                    this.primitive.ShapeOfLower.Center += moveV1;

                }

                ValleLia.Primitives.CylinderBarrel cb = this.primitive;

                // Only the pass radius changes, so only Swell changes. Names ending in neither
                // "Lower" nor "Pass" change nothing after Backup.
                cb.RadiusOfPass = r1;
            }
        }
        #endregion

		#region IPrimitiveHL_Flags
        /// <summary>
        /// プリミティブのHL_Flags（ハイライトフラグ）を取得・設定する
        /// </summary>
        public virtual UInt16 PrimitiveHL_Flags {

            get {

                UInt16 result = this.primitive.HL_Flags;

                GC.KeepAlive(this);
                return result;
            }

            set {

                // Compare-then-Backup as for the other attributes.
                if (this.PrimitiveHL_Flags != value) {
                    this.Backup();

                    this.primitive.HL_Flags = value;
                }

                GC.KeepAlive(this);
            }
        }

		#endregion

        #region IShadingAlphaType
        // +IShadingAlphaTypeインターフェースの実装

        /// <summary>
        /// プリミティブのシェーディング透過種別を取得・設定する
        /// </summary>
        public virtual ShadingSettings.AlphaTypes ShadingAlphaType {

            get {

                ShadingSettings.AlphaTypes result = this.primitive.ShadingAlphaType;

                GC.KeepAlive(this);
                return result;
            }

            set {

                // Compare-then-Backup as for the other attributes.
                if (this.primitive.ShadingAlphaType != value) {
                    this.Backup();
                    this.primitive.ShadingAlphaType = value;
                }

                GC.KeepAlive(this);
            }
        }
        #endregion
        
        #region IStretch

        // +IStretchインターフェースの実装
        /// <summary>
        /// ストレッチを行います
        /// </summary>
        public virtual void Stretch(StretchArg arg) {

            ValleLia.Drawing.Viewport viewport = arg.DrawingSurface as ValleLia.Drawing.Viewport;

            // 円筒体のエンティティ点群座標を作るために、円筒体の座標系平面を垂直にベクトル移動をすれば良い
            // ストレッチの種類は、管理値を追加する
            Int32Collection stretchTypes;
            // The eight side points feed the inside test. Their index order is what GetStretchType
            // and CylinderBarrelStretch depend on.
            PointArray rtPoints = this.GetCylinderBarrelEdgePoints(viewport);
            
            // チェック対象決定
            Boolean[] areaInside = arg.SelectRange.GetIndexOfInsideEdgePoints(rtPoints);

            // ストレッチタイプの取得
            stretchTypes = this.GetStretchType(viewport, areaInside);

            // Backup and the stretch run only when a single stretch type was found; otherwise the
            // entity is left as it is.
            if (stretchTypes.Count > 0) {

                this.Backup();

                this.CylinderBarrelStretch(arg, rtPoints, stretchTypes);
            }
        }
        #endregion
    }
}
