/*
 * Models a duct body between a lower rectangle (ShapeOfLower) and an upper rectangle built from
 * CenterOfUpper, WidthOfUpper and HeightOfUpper, with two straight lengths, and turns these values
 * into drawing, hidden-line, shading, 2D-explode, search-point and bounding-box output. Every
 * piece of geometry comes from DuctPartsCreator.AddMeshTortevex, which is fed the same six shape
 * values each time. Within one call, the side-face mesh for outlines, hatch and paint is built at
 * most once and passed on through a ref parameter or a local variable. The drawing and hidden-line
 * paths work on a clone that is rotated and scaled into surface space, while shading, Explode2D
 * and IsEnableShape read the stored fields directly. Read/Write and GetParameter/SetParameter
 * share one key scheme, so a key renamed on one side must be renamed on the other.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace ValleLia.Primitives
{
    /// <summary>
    /// 台錐ダクト
    /// </summary>
    [Serializable]
    public class DuctTortevex : Primitive
    {
        /// <summary>
        /// 線色
        /// </summary>
        public short PenColor = 1;

        /// <summary>
        /// 線幅
        /// </summary>
        public short PenWidth = 1;

        /// <summary>
        /// 線種
        /// </summary>
        public short PenPattern = 1;

        /// <summary>
        /// ハッチングスタイル
        /// </summary>
        public short HatchStyle = 0;

        /// <summary>
        /// ハッチングピッチ
        /// </summary>
        public float HatchPitch = 6;

        /// <summary>
        /// ハッチング線幅
        /// </summary>
        public short HatchWidth = 0;

        /// <summary>
        /// CGカラー
        /// </summary>
        public uint CGColor = 0;

        /// <summary>
        /// 下の長方形
        /// </summary>
        public Math.Rectangle ShapeOfLower = Math.Rectangle.Parse("(1,0,0)(0,1,0)(0,0,0)400,300");

        /// <summary>
        /// 上の長方形中心
        /// </summary>
        public Math.Point CenterOfUpper = new Math.Point(0, 0, 500);

        /// <summary>
        /// 上の長方形幅
        /// </summary>
        public double WidthOfUpper = 300;

        /// <summary>
        /// 上の長方形高さ
        /// </summary>
        public double HeightOfUpper = 200;

        /// <summary>
        /// ストレート部分1
        /// </summary>
        public double Straight1 = 0;

        /// <summary>
        /// ストレート部分2
        /// </summary>
        public double Straight2 = 0;

        /// <summary>
        /// 上の長方形
        /// </summary>
        public Math.Rectangle ShapeOfUpper
        {
            // Starts from ShapeOfLower, so the upper rectangle keeps whatever else the lower
            // rectangle carries, such as its Normal and Vector. Only the center, width and height
            // are replaced with the upper fields. Through this property the upper rectangle is
            // therefore always parallel to the lower one and turned the same way.
            get
            {
                var Value = ShapeOfLower;
                Value.Center = CenterOfUpper;
                Value.Width = WidthOfUpper;
                Value.Height = HeightOfUpper;
                return Value;
            }
        }

        /// <summary>
        /// パス1を追加した下の長方形
        /// </summary>
        public Math.Rectangle ShapeOfPassLower
        {
            // Shifts the lower rectangle by the first straight length. The center moves Straight1
            // along Normal, plus YVector scaled by yd and by the fraction t1. The height moves the
            // same fraction t1 of the way toward the upper height, while the width stays that of
            // the lower rectangle. Example: if vn is 500, a Straight1 of 100 gives t1 = 0.2. With
            // a lower height of 300 and an upper height of 200, dh is (200 − 300) × 0.2 = −20, so
            // the height becomes 280.
            get
            {
                var Value = ShapeOfLower;
                {
                    // ctu runs from the lower center to the upper center. Its Valvavan value
                    // against the lower normal, vn, is the divisor that turns Straight1 into the
                    // fraction t1.
                    var ctu = CenterOfUpper - ShapeOfLower.Center;
                    var vn = Math.Point.Valvavan(ctu, ShapeOfLower.Normal);
                    var s1 = Straight1;
                    // This is floating-point division, so a zero vn throws nothing. Instead t1
                    // becomes infinite, or NaN when Straight1 is also zero, and that value carries
                    // into both the center and the height below.
                    var t1 = s1 / vn;

                    var ctu2 = CenterOfUpper - ShapeOfLower.Center;
                    var vy = ShapeOfLower.YVector;
                    var yd = Math.Point.Valvavan(ctu2, vy);
                    // yv is the YVector part of the shift. It grows in proportion to t1, so with
                    // Straight1 at 0 it is zero.
                    var yv = ShapeOfLower.YVector * yd * t1;

                    // c adds the full Straight1 along the normal to the YVector share. No share
                    // along ShapeOfLower.Vector is added, so the pass rectangle does not shift
                    // sideways in that direction.
                    var c = ShapeOfLower.Normal * Straight1 + yv;

                    Value.Center += c;

                    // upper comes through the ShapeOfUpper property, so dh always follows the
                    // current HeightOfUpper and the lower height, never a cached value.
                    var upper = ShapeOfUpper;
                    var dh = (upper.Height - ShapeOfLower.Height) * t1;
                    Value.Height = Value.Height + dh;
                }
                return Value;
            }
        }

        /// <summary>
        /// パス2を追加した上の長方形
        /// </summary>
        public Math.Rectangle ShapeOfPassUpper
        {
            // The counterpart of ShapeOfPassLower for the other end. It starts from the upper
            // rectangle and moves its center back by Straight2 along Normal plus the YVector
            // share, and takes the t2 share of the height difference off the height. Example: with
            // vn at 500 and Straight2 at 50, t2 is 0.1. Heights of 300 (lower) and 200 (upper)
            // give dh = −10, so the height becomes 200 − (−10) = 210.
            get
            {
                var Value = ShapeOfUpper;
                {
                    var ctu = CenterOfUpper - ShapeOfLower.Center;
                    var vn = Math.Point.Valvavan(ctu, ShapeOfLower.Normal);
                    var s2 = Straight2;
                    // t2 is measured against the lower normal and the lower-to-upper center
                    // vector, the same way t1 is. As with t1, a zero vn makes it non-finite.
                    var t2 = s2 / vn;

                    var ctu2 = CenterOfUpper - ShapeOfLower.Center;
                    var vy = ShapeOfLower.YVector;
                    var yd = Math.Point.Valvavan(ctu2, vy);
                    var yv = ShapeOfLower.YVector * yd * t2;

                    var c = ShapeOfLower.Normal * Straight2 + yv;

                    // Subtracting here, where ShapeOfPassLower adds, moves this rectangle from the
                    // upper end back toward the lower end.
                    Value.Center -= c;

                    var upper = ShapeOfUpper;
                    var dh = (upper.Height - ShapeOfLower.Height) * t2;
                    Value.Height = Value.Height - dh;
                }
                return Value;
            }
        }

        /// <summary>
        /// パスアーク1を得る
        /// </summary>
        /// <param name="arc">円弧の値</param>
        /// <param name="edgeLower">下辺から始まっているか</param>
        public bool GetLeftArc(ref Math.Arc arc, ref bool edgeLower)
        {
            // Both arc getters make the same DuctPartsCreator call with the current shape fields
            // and differ only in the leading flag, which is false here and true in GetRightArc.
            // The call fills okFlag, but the value is dropped, so callers see only the returned
            // bool plus whatever the call writes into arc and edgeLower.
            var okFlag = false;
            var Value = DuctPartsCreator.GetTortevexParametersArc(
                false,
                ShapeOfLower,
                CenterOfUpper,
                WidthOfUpper,
                HeightOfUpper,
                Straight1,
                Straight2,
                ref arc,
                ref edgeLower,
                ref okFlag);

            GC.KeepAlive(this);
            return Value;
        }

        /// <summary>
        /// パスアーク2を得る
        /// </summary>
        /// <param name="arc">円弧の値</param>
        /// <param name="edgeLower">下辺から始まっているか</param>
        public bool GetRightArc(ref Math.Arc arc, ref bool edgeLower)
        {
            // The same call as GetLeftArc with the leading flag set to true. arc and edgeLower
            // pass straight through by ref for the creator to fill.
            var okFlag = false;
            var Value = DuctPartsCreator.GetTortevexParametersArc(
                true,
                ShapeOfLower,
                CenterOfUpper,
                WidthOfUpper,
                HeightOfUpper,
                Straight1,
                Straight2,
                ref arc,
                ref edgeLower,
                ref okFlag);

            GC.KeepAlive(this);
            return Value;
        }

        /// <summary>
        /// メッシュを作る
        /// </summary>
        private Math.Mesh CreateHideMesh(IDrawingSurface drawingSurface, double gap)
        {
            // The surface transform and the gap growth are applied to a clone's fields. The clone
            // is rotated before it is scaled, the same order the drawing and hidden-line paths
            // use. Without a drawing surface the clone keeps the stored coordinates.
            var clone = Clone() as DuctTortevex;
            if (drawingSurface != null)
            {
                var tm = drawingSurface.TransformMatrix;
                clone.Rotate(tm);
                clone.Scale(drawingSurface.TransformScale);
            }

            // Enlarges the body for the gap mesh. The lower center is pushed back by Normal × gap,
            // and every size, including both straight lengths, grows by 2 × gap; CenterOfUpper is
            // not moved. Example: a gap of 5 turns a 400 × 300 lower and a 300 × 200 upper into
            // 410 × 310 and 310 × 210, and turns a Straight1 of 0 into 10, so a straight part
            // appears where there was none. A gap of 0 leaves the shape exactly as transformed.
            var gv = clone.ShapeOfLower.Normal * gap;
            clone.ShapeOfLower.Center -= gv;

            var d2 = gap * 2;
            clone.ShapeOfLower.Height += d2;
            clone.ShapeOfLower.Width += d2;
            clone.HeightOfUpper += d2;
            clone.WidthOfUpper += d2;
            clone.Straight1 += d2;
            clone.Straight2 += d2;

            var shapeOfLower = clone.ShapeOfLower;
            var centerOfUpper = clone.CenterOfUpper;
            var widthOfUpper = clone.WidthOfUpper;
            var heightOfUpper = clone.HeightOfUpper;
            var straight1 = clone.Straight1;
            var straight2 = clone.Straight2;

            // Uses the fixed default divide setting rather than the shading one. Hide meshes are
            // therefore divided the same way as the outline mesh that AddDrawItemTo builds.
            var divideSetting = Calc.DefaultDivideSetting;

            var Value = new Math.Mesh();
            // The counts and flags returned by AddMeshTortevex are only needed for shading, so they
            // are dropped here.
            int count1 = 0, count2 = 0, count3 = 0, count4 = 0;
            bool edgeOfRightLower = false, edgeOfLeftLower = false, edgeOfRightUpper = false, edgeOfLeftUpper = false;
            DuctPartsCreator.AddMeshTortevex(
                Value,
                divideSetting,
                shapeOfLower,
                centerOfUpper,
                widthOfUpper,
                heightOfUpper,
                straight1,
                straight2,
                ref count1,
                ref count2,
                ref count3,
                ref count4,
                ref edgeOfRightLower,
                ref edgeOfLeftLower,
                ref edgeOfRightUpper,
                ref edgeOfLeftUpper);

            return Value;
        }

        /// <summary>
        /// 描画アイテムを追加する
        /// </summary>
        private void AddDrawItemTo(
            IAddDrawItem showItem,
            IAddDrawItem hideItem,
            Math.Rectangle shapeOfLower,
            Math.Point centerOfUpper,
            double widthOfUpper,
            double heightOfUpper,
            double straight1,
            double straight2,
            ref Math.Mesh sideFaceMesh)
        {
            // sideFaceMesh is both input and output. A mesh the caller has already built is
            // reused; otherwise one is built here from the given values and handed back, so the
            // caller's hatch and paint steps can use it without building it again.
            if (sideFaceMesh == null)
            {
                var divideSetting = Calc.DefaultDivideSetting;

                var Value = new Math.Mesh();
                int count1 = 0, count2 = 0, count3 = 0, count4 = 0;
                bool edgeOfRightLower = false, edgeOfLeftLower = false, edgeOfRightUpper = false, edgeOfLeftUpper = false;
                DuctPartsCreator.AddMeshTortevex(
                    Value,
                    divideSetting,
                    shapeOfLower,
                    centerOfUpper,
                    widthOfUpper,
                    heightOfUpper,
                    straight1,
                    straight2,
                    ref count1,
                    ref count2,
                    ref count3,
                    ref count4,
                    ref edgeOfRightLower,
                    ref edgeOfLeftLower,
                    ref edgeOfRightUpper,
                    ref edgeOfLeftUpper);

                sideFaceMesh = Value;
            }

            // A list is created only for an item that was passed in. GetDrawLine fills just the
            // outputs that were asked for and receives null for the other.
            List<PointFArray> showList = null;
            List<PointFArray> hideList = null;

            if (showItem != null)
            {
                showList = new List<PointFArray>();
            }

            if (hideItem != null)
            {
                hideList = new List<PointFArray>();
            }

            // GetDrawLine fills showList and hideList from the mesh, and each list then goes to
            // its own item as polylines.
            sideFaceMesh.GetDrawLine(showList, hideList);
            if (showItem != null)
            {
                showItem.AddPolyline(showList);
            }

            if (hideItem != null)
            {
                hideItem.AddPolyline(hideList);
            }
        }

        /// <summary>
        /// 台錐ダクトのメッシュを作る
        /// </summary>
        /// <param name="divideSetting">分割設定</param>
        public override Math.Mesh CreateMesh(DivideSetting divideSetting)
        {
            // Builds the full mesh from the stored fields with the caller's divide setting. The
            // counts and edge flags that AddMeshTortevex fills are discarded, because only the
            // mesh is returned.
            var straight2 = Straight2;
            var straight1 = Straight1;
            var heightOfUpper = HeightOfUpper;
            var widthOfUpper = WidthOfUpper;
            var centerOfUpper = CenterOfUpper;
            var shapeOfLower = ShapeOfLower;
            var Value = new Math.Mesh();

            int count1 = 0, count2 = 0, count3 = 0, count4 = 0;
            bool edgeOfRightLower = false, edgeOfLeftLower = false, edgeOfRightUpper = false, edgeOfLeftUpper = false;
            DuctPartsCreator.AddMeshTortevex(
                Value,
                divideSetting,
                shapeOfLower,
                centerOfUpper,
                widthOfUpper,
                heightOfUpper,
                straight1,
                straight2,
                ref count1,
                ref count2,
                ref count3,
                ref count4,
                ref edgeOfRightLower,
                ref edgeOfLeftLower,
                ref edgeOfRightUpper,
                ref edgeOfLeftUpper);

            return Value;

        }

        /// <summary>
        /// 台錐ダクトのメッシュを作る
        /// </summary>
        /// <param name="divideSetting">分割設定</param>
        /// <param name="shapeOfLower">下の長方形</param>
        /// <param name="centerOfUpper">上の長方形中心</param>
        /// <param name="widthOfUpper">上の長方形幅</param>
        /// <param name="heightOfUpper">上の長方形高さ</param>
        /// <param name="straight1">ストレート部分1</param>
        /// <param name="straight2">ストレート部分2</param>
        private static Math.Mesh CreateMesh(
            DivideSetting divideSetting,
            Math.Rectangle shapeOfLower,
            Math.Point centerOfUpper,
            double widthOfUpper,
            double heightOfUpper,
            double straight1,
            double straight2)
        {
            // The same AddMeshTortevex call as the instance CreateMesh, but driven only by its
            // parameters. It can therefore build a mesh for values that are not held in any
            // instance.
            var Value = new Math.Mesh();

            int count1 = 0, count2 = 0, count3 = 0, count4 = 0;
            bool edgeOfRightLower = false, edgeOfLeftLower = false, edgeOfRightUpper = false, edgeOfLeftUpper = false;
            DuctPartsCreator.AddMeshTortevex(
                Value,
                divideSetting,
                shapeOfLower,
                centerOfUpper,
                widthOfUpper,
                heightOfUpper,
                straight1,
                straight2,
                ref count1,
                ref count2,
                ref count3,
                ref count4,
                ref edgeOfRightLower,
                ref edgeOfLeftLower,
                ref edgeOfRightUpper,
                ref edgeOfLeftUpper);

            return Value;
        }

        /// <summary>
        /// 側面のメッシュを作る
        /// </summary>
        /// <param name="divideSetting">分割設定</param>
        /// <param name="shapeOfLower">下の長方形</param>
        /// <param name="centerOfUpper">上の長方形中心</param>
        /// <param name="widthOfUpper">上の長方形幅</param>
        /// <param name="heightOfUpper">上の長方形高さ</param>
        /// <param name="straight1">ストレート部分1</param>
        /// <param name="straight2">ストレート部分2</param>
        private static Math.Mesh CreateMeshSideFace(
            DivideSetting divideSetting,
            Math.Rectangle shapeOfLower,
            Math.Point centerOfUpper,
            double widthOfUpper,
            double heightOfUpper,
            double straight1,
            double straight2)
        {
            // The body is the same call as the static CreateMesh. The side-face mesh here is the
            // whole AddMeshTortevex result for these parameters.
            var Value = new Math.Mesh();

            int count1 = 0, count2 = 0, count3 = 0, count4 = 0;
            bool edgeOfRightLower = false, edgeOfLeftLower = false, edgeOfRightUpper = false, edgeOfLeftUpper = false;
            DuctPartsCreator.AddMeshTortevex(
                Value,
                divideSetting,
                shapeOfLower,
                centerOfUpper,
                widthOfUpper,
                heightOfUpper,
                straight1,
                straight2,
                ref count1,
                ref count2,
                ref count3,
                ref count4,
                ref edgeOfRightLower,
                ref edgeOfLeftLower,
                ref edgeOfRightUpper,
                ref edgeOfLeftUpper);

            return Value;
        }

        /// <summary>
        /// 形状を作れるか
        /// </summary>
        public bool IsEnableShape
        {
            get
            {
                // Passes null for the mesh and returns only the bool from AddMeshTortevex for the
                // current fields. It uses the shading divide setting, the same one
                // AddShadingItemsToShadingEntity passes.
                var divideSetting = Application.ShadingSettings.DivideSetting;
                int count1 = 0, count2 = 0, count3 = 0, count4 = 0;
                bool edgeOfRightLower = false, edgeOfLeftLower = false, edgeOfRightUpper = false, edgeOfLeftUpper = false;
                var Value = DuctPartsCreator.AddMeshTortevex(
                    null,
                    divideSetting,
                    ShapeOfLower,
                    CenterOfUpper,
                    WidthOfUpper,
                    HeightOfUpper,
                    Straight1,
                    Straight2,
                    ref count1,
                    ref count2,
                    ref count3,
                    ref count4,
                    ref edgeOfRightLower,
                    ref edgeOfLeftLower,
                    ref edgeOfRightUpper,
                    ref edgeOfLeftUpper);

                // Keeps this instance reachable until AddMeshTortevex has returned.
                GC.KeepAlive(this);
                return Value;
            }

        }

        /// <summary>
        /// 2次元要素か
        /// </summary>
        public override bool Is2D
        {
            get
            {
                // The duct is always treated as a three-dimensional primitive.
                return false;
            }
        }

        /// <summary>
        ///プリミティブを複製する
        /// </summary>
        public override Primitive Clone()
        {
            // A new instance is filled through Copy. Any field added to the class must also be
            // copied there, or the clones used by drawing, hidden-line and hide-mesh code will
            // lose it.
            var Value = new DuctTortevex();
            Value.Copy(this);

            return Value;
        }

        /// <summary>
        /// プリミティブをコピーする
        /// </summary>
        public override void Copy(Primitive sourcePrimitive)
        {
            // The base part is copied even when the source is not a DuctTortevex; in that case the
            // duct fields stay as they were.
            base.Copy(sourcePrimitive);

            if (!(sourcePrimitive is DuctTortevex t))
                return;

            // Pen, hatch and CG color values are copied along with the geometry, so transformed
            // clones draw with the same settings as this primitive.
            PenColor = t.PenColor;
            PenWidth = t.PenWidth;
            PenPattern = t.PenPattern;
            HatchStyle = t.HatchStyle;
            HatchPitch = t.HatchPitch;
            HatchWidth = t.HatchWidth;

            CGColor = t.CGColor;

            ShapeOfLower = t.ShapeOfLower;
            WidthOfUpper = t.WidthOfUpper;
            HeightOfUpper = t.HeightOfUpper;
            CenterOfUpper = t.CenterOfUpper;
            Straight1 = t.Straight1;
            Straight2 = t.Straight2;
        }

        /// <summary>
        /// ファイルからプリミティブを読み込む
        /// </summary>
        public override void Read(DictionaryReader reader, string key)
        {
            // Base fields are read first with the same key prefix. Each duct value is then read by
            // ref straight into its field under key plus the field name.
            base.Read(reader, key);
            reader.ReadInt16(key + nameof(PenColor), ref PenColor);
            reader.ReadInt16(key + nameof(PenWidth), ref PenWidth);
            reader.ReadInt16(key + nameof(PenPattern), ref PenPattern);


            reader.ReadInt16(key + nameof(HatchStyle), ref HatchStyle);
            reader.ReadSingle(key + nameof(HatchPitch), ref HatchPitch);
            reader.ReadInt16(key + nameof(HatchWidth), ref HatchWidth);

            // CGColor has a fallback. When ReadUInt32 returns false, the color comes from the
            // application color table entry at index PenColor, or is set to 0 when IsEnableIndex
            // rejects that index. The fallback reads PenColor, so the pen values must be read
            // before this point.
            if (!reader.ReadUInt32(key + nameof(CGColor), ref CGColor))
            {
                var i = (int)PenColor;
                if (Application.Colors.IsEnableIndex(i))
                {
                    i = PenColor;
                    // The color table entry's ARGB value is stored as a uint.
                    CGColor = (uint)Application.Colors[i].Color.ToArgb();
                }
                else
                {
                    CGColor = 0;
                }
            }

            // nameof yields only the last name, so these keys are key + "Normal" and key +
            // "Vector". The lower center, width and height use the literal names CenterOfLower,
            // WidthOfLower and HeightOfLower, and Write and both parameter methods use exactly the
            // same strings.
            reader.ReadVector(key + nameof(ShapeOfLower.Normal), ref ShapeOfLower.Normal);
            reader.ReadVector(key + nameof(ShapeOfLower.Vector), ref ShapeOfLower.Vector);
            reader.ReadPoint(key + "CenterOfLower", ref ShapeOfLower.Center);
            reader.ReadDouble(key + "WidthOfLower", ref ShapeOfLower.Width);
            reader.ReadDouble(key + "HeightOfLower", ref ShapeOfLower.Height);

            // The upper values and both straight lengths follow. Write stores them under the same
            // keys.
            reader.ReadDouble(key + nameof(WidthOfUpper), ref WidthOfUpper);
            reader.ReadDouble(key + nameof(HeightOfUpper), ref HeightOfUpper);
            reader.ReadPoint(key + nameof(CenterOfUpper), ref CenterOfUpper);
            reader.ReadDouble(key + nameof(Straight1), ref Straight1);
            reader.ReadDouble(key + nameof(Straight2), ref Straight2);
        }

        /// <summary>
        /// プリミティブをファイルに書き込む
        /// </summary>
        public override void Write(DictionaryWriter writer, string key)
        {
            // Writes every value that Read reads, under the same keys, so the two methods must
            // change together. The local copies before each call only pass along the current field
            // value.
            base.Write(writer, key);
            var penColor = PenColor;
            writer.WriteInt16(key + nameof(PenColor), penColor);
            var penWidth = PenWidth;
            writer.WriteInt16(key + nameof(PenWidth), penWidth);
            var penPattern = PenPattern;
            writer.WriteInt16(key + nameof(PenPattern), penPattern);

            var hatchStyle = HatchStyle;
            writer.WriteInt16(key + nameof(HatchStyle), hatchStyle);
            var hatchPitch = HatchPitch;
            writer.WriteSingle(key + nameof(HatchPitch), hatchPitch);
            var hatchWidth = HatchWidth;
            writer.WriteInt16(key + nameof(HatchWidth), hatchWidth);

            var cgColor = CGColor;
            // CGColor is written unconditionally, unlike Read, which has a palette fallback for
            // when it cannot read this key.
            writer.WriteUInt32(key + nameof(CGColor), cgColor);

            // The lower rectangle is stored as five separate keys after the prefix (Normal,
            // Vector, CenterOfLower, WidthOfLower, HeightOfLower), not as one rectangle value.
            writer.WriteVector(key + nameof(ShapeOfLower.Normal), ShapeOfLower.Normal);
            writer.WriteVector(key + nameof(ShapeOfLower.Vector), ShapeOfLower.Vector);
            writer.WritePoint(key + "CenterOfLower", ShapeOfLower.Center);
            var wol = ShapeOfLower.Width;
            writer.WriteDouble(key + "WidthOfLower", wol);
            var hol = ShapeOfLower.Height;
            writer.WriteDouble(key + "HeightOfLower", hol);
            var wou = WidthOfUpper;
            writer.WriteDouble(key + nameof(WidthOfUpper), wou);
            var hou = HeightOfUpper;
            writer.WriteDouble(key + nameof(HeightOfUpper), hou);
            writer.WritePoint(key + nameof(CenterOfUpper), CenterOfUpper);
            var st1 = Straight1;
            writer.WriteDouble(key + nameof(Straight1), st1);
            var st2 = Straight2;
            writer.WriteDouble(key + nameof(Straight2), st2);
        }

        /// <summary>
        /// パラメータをSetする
        /// </summary>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            // Copies every field out into the settings provider with SetValue. SetParameter reads
            // them back with GetValue. The keys match the file keys, with targetName as the
            // prefix.
            var penColor = PenColor;
            parameter.SetValue(targetName + nameof(PenColor), penColor);
            var penWidth = PenWidth;
            parameter.SetValue(targetName + nameof(PenWidth), penWidth);
            var penPattern = PenPattern;
            parameter.SetValue(targetName + nameof(PenPattern), penPattern);

            var hatchStyle = HatchStyle;
            parameter.SetValue(targetName + nameof(HatchStyle), hatchStyle);
            var hatchPitch = HatchPitch;
            parameter.SetValue(targetName + nameof(HatchPitch), hatchPitch);
            var hatchWidth = HatchWidth;
            parameter.SetValue(targetName + nameof(HatchWidth), hatchWidth);

            var cgColor = CGColor;
            parameter.SetValue(targetName + nameof(CGColor), cgColor);

            // The lower rectangle is again split into Normal, Vector, CenterOfLower, WidthOfLower
            // and HeightOfLower, so SetParameter must use the same five names.
            parameter.SetValue(targetName + nameof(ShapeOfLower.Normal), ShapeOfLower.Normal);
            parameter.SetValue(targetName + nameof(ShapeOfLower.Vector), ShapeOfLower.Vector);
            parameter.SetValue(targetName + "CenterOfLower", ShapeOfLower.Center);
            var wol = ShapeOfLower.Width;
            parameter.SetValue(targetName + "WidthOfLower", wol);
            var hol = ShapeOfLower.Height;
            parameter.SetValue(targetName + "HeightOfLower", hol);
            parameter.SetValue(targetName + nameof(CenterOfUpper), CenterOfUpper);
            var wou = WidthOfUpper;
            parameter.SetValue(targetName + nameof(WidthOfUpper), wou);
            var hou = HeightOfUpper;
            parameter.SetValue(targetName + nameof(HeightOfUpper), hou);
            var st1 = Straight1;
            parameter.SetValue(targetName + nameof(Straight1), st1);
            var st2 = Straight2;
            parameter.SetValue(targetName + nameof(Straight2), st2);
        }

        /// <summary>
        /// パラメータをGetする
        /// </summary>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            // Reads each field back by ref under the keys that GetParameter writes, so the two
            // methods stay paired key for key. No base call and no validation run here.
            parameter.GetValue(targetName + nameof(PenColor), ref PenColor);
            parameter.GetValue(targetName + nameof(PenWidth), ref PenWidth);
            parameter.GetValue(targetName + nameof(PenPattern), ref PenPattern);

            parameter.GetValue(targetName + nameof(HatchStyle), ref HatchStyle);
            parameter.GetValue(targetName + nameof(HatchPitch), ref HatchPitch);
            parameter.GetValue(targetName + nameof(HatchWidth), ref HatchWidth);

            parameter.GetValue(targetName + nameof(CGColor), ref CGColor);

            parameter.GetValue(targetName + nameof(ShapeOfLower.Normal), ref ShapeOfLower.Normal);
            parameter.GetValue(targetName + nameof(ShapeOfLower.Vector), ref ShapeOfLower.Vector);
            parameter.GetValue(targetName + "CenterOfLower", ref ShapeOfLower.Center);
            parameter.GetValue(targetName + "WidthOfLower", ref ShapeOfLower.Width);
            parameter.GetValue(targetName + "HeightOfLower", ref ShapeOfLower.Height);

            parameter.GetValue(targetName + nameof(CenterOfUpper), ref CenterOfUpper);
            parameter.GetValue(targetName + nameof(WidthOfUpper), ref WidthOfUpper);
            parameter.GetValue(targetName + nameof(HeightOfUpper), ref HeightOfUpper);
            parameter.GetValue(targetName + nameof(Straight1), ref Straight1);
            parameter.GetValue(targetName + nameof(Straight2), ref Straight2);
        }

        /// <summary>
        /// DrawItemを追加する
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            // A zero scale returns before anything is drawn.
            if (drawingSurface != null && drawingSurface.TransformScale == 0)
            {
                return;
            }

            // Everything drawn comes from a clone moved into surface space, first rotated by
            // TransformMatrix and then scaled by TransformScale.
            var clone = Clone() as DuctTortevex;

            if (drawingSurface != null)
            {
                var tm = drawingSurface.TransformMatrix;
                clone.Rotate(tm);
                clone.Scale(drawingSurface.TransformScale);
            }

            var shapeOfLower = clone.ShapeOfLower;
            var centerOfUpper = clone.CenterOfUpper;
            var widthOfUpper = clone.WidthOfUpper;
            var heightOfUpper = clone.HeightOfUpper;
            var straight1 = clone.Straight1;
            var straight2 = clone.Straight2;

            // One side-face mesh is shared by the outline, hatch and paint steps. Whichever step
            // runs first builds it and the others reuse it, so it is built at most once per call.
            Math.Mesh sideFaceMesh = null;

            GdiItem showItem = null;
            GdiItem hideItem = null;

            // A visible-line item is made only when the part is shown and at least one of three
            // things holds: hidden-line processing is not yet finished for the entity, this
            // primitive opts out of it through HL_NoneHiddenLine, or the shown part is itself
            // drawn hidden through HideShowPart, which is copied to Hide.
            if (!NoneShowPart)
            {
                if ((!drawEntity.FinishedHiddenLine) ||
                    HL_NoneHiddenLine ||
                    HideShowPart)
                {
                    showItem = new GdiItem();
                    showItem.Hide = HideShowPart;
                    showItem.PenColor = PenColor;
                    showItem.PenWidth = PenWidth;
                    showItem.PenPattern = PenPattern;
                }
            }

            // The hidden-line item does not depend on the show condition. It is made whenever
            // NoneHidePart is false and always carries Hide = true.
            if (!NoneHidePart)
            {
                hideItem = new GdiItem();
                hideItem.Hide = true;
                hideItem.PenColor = PenColor;
                hideItem.PenWidth = PenWidth;
                hideItem.PenPattern = PenPattern;
            }

            // Outline lines are generated only if at least one item exists. The items are added to
            // the entity after AddDrawItemTo has filled them, show item first.
            if (showItem != null || hideItem != null)
            {
                AddDrawItemTo(
                    showItem,
                    hideItem,
                    shapeOfLower,
                    centerOfUpper,
                    widthOfUpper,
                    heightOfUpper,
                    straight1,
                    straight2,
                    ref sideFaceMesh);

                if (showItem != null)
                {
                    drawEntity.AddGdiItem(showItem);
                }

                if (hideItem != null)
                {
                    drawEntity.AddGdiItem(hideItem);
                }
            }

            // Hatching uses the same show condition as the outline and also needs a non-zero
            // HatchStyle. GetHatchStyle can return null for the given style and pitch, and then no
            // hatch is drawn.
            if (!NoneShowPart && HatchStyle != 0)
            {
                if ((!drawEntity.FinishedHiddenLine) ||
                    HL_NoneHiddenLine ||
                    HideShowPart)
                {
                    var hp = HatchPitch;
                    var hs = HatchStyle;
                    var hatchStyle = Application.HatchStyles.GetHatchStyle(hs, hp);
                    if (hatchStyle != null)
                    {
                        var g = new GdiItem();
                        g.Hide = HideShowPart;
                        g.PenColor = PenColor;
                        // The hatch pen width comes from GetDrawingHatchPenWidth with HatchWidth
                        // and is cast to short. The line pattern is fixed at 1, while the color
                        // follows PenColor.
                        g.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
                        g.PenPattern = 1;

                        // The mesh is built here only if the outline step did not run, for example
                        // when both NoneShowPart and NoneHidePart are off but no item was created.
                        if (sideFaceMesh == null)
                        {
                            var divideSetting = Calc.DefaultDivideSetting;
                            var meshValue = new Math.Mesh();
                            int count1 = 0, count2 = 0, count3 = 0, count4 = 0;
                            bool edgeOfRightLower = false, edgeOfLeftLower = false, edgeOfRightUpper = false, edgeOfLeftUpper = false;
                            DuctPartsCreator.AddMeshTortevex(
                                meshValue,
                                divideSetting,
                                shapeOfLower,
                                centerOfUpper,
                                widthOfUpper,
                                heightOfUpper,
                                straight1,
                                straight2,
                                ref count1,
                                ref count2,
                                ref count3,
                                ref count4,
                                ref edgeOfRightLower,
                                ref edgeOfLeftLower,
                                ref edgeOfRightUpper,
                                ref edgeOfLeftUpper);

                            sideFaceMesh = meshValue;
                        }

                        g.AddHatch(sideFaceMesh, hatchStyle);
                        drawEntity.AddGdiItem(g);
                    }
                }
            }

            // Paint depends only on ShowPaint and the entity's NonePaint, not on NoneShowPart or
            // the hidden-line state. A part with NoneShowPart set can therefore still be filled.
            if (ShowPaint)
            {
                if (!drawEntity.NonePaint)
                {
                    // The fill takes PenColor, not CGColor, while AlphaPaint and AlwaysPaint pass
                    // straight through.
                    var paintItem = new FillItem();
                    paintItem.PenColor = PenColor;
                    paintItem.Alpha = AlphaPaint;
                    paintItem.Always = AlwaysPaint;

                    if (sideFaceMesh == null)
                    {
                        var divideSetting = Calc.DefaultDivideSetting;
                        var meshValue = new Math.Mesh();
                        int count1 = 0, count2 = 0, count3 = 0, count4 = 0;
                        bool edgeOfRightLower = false, edgeOfLeftLower = false, edgeOfRightUpper = false, edgeOfLeftUpper = false;
                        DuctPartsCreator.AddMeshTortevex(
                            meshValue,
                            divideSetting,
                            shapeOfLower,
                            centerOfUpper,
                            widthOfUpper,
                            heightOfUpper,
                            straight1,
                            straight2,
                            ref count1,
                            ref count2,
                            ref count3,
                            ref count4,
                            ref edgeOfRightLower,
                            ref edgeOfLeftLower,
                            ref edgeOfRightUpper,
                            ref edgeOfLeftUpper);

                        sideFaceMesh = meshValue;
                    }

                    paintItem.AddMesh(sideFaceMesh);
                    drawEntity.AddFillItem(paintItem);
                }
            }
        }

        /// <summary>
        /// 隠線アイテムを追加する
        /// </summary>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            // Geometry comes from a clone transformed into surface space in the same
            // rotate-then-scale order as drawing.
            var clone = Clone() as DuctTortevex;

            if (drawingSurface != null)
            {
                var tm = drawingSurface.TransformMatrix;
                clone.Rotate(tm);
                clone.Scale(drawingSurface.TransformScale);
            }

            var shapeOfLower = clone.ShapeOfLower;
            var centerOfUpper = clone.CenterOfUpper;
            var widthOfUpper = clone.WidthOfUpper;
            var heightOfUpper = clone.HeightOfUpper;
            var straight1 = clone.Straight1;
            var straight2 = clone.Straight2;

            // One HiddenEntityItem collects this primitive's hidden lines and every mesh role.
            // HiddenLineInEntity is the inverse of HL_NotHiddenInEntity, and cross lines use the
            // primitive's pen color, width and pattern.
            var hiddenEntityItem = new HiddenEntityItem();

            hiddenEntityItem.HiddenLineInEntity = !HL_NotHiddenInEntity;
            hiddenEntityItem.HiddenLineInItem = true;

            hiddenEntityItem.Insulation = InsulationMesh;
            hiddenEntityItem.CrossLinePenColor = PenColor;
            hiddenEntityItem.CrossLinePenWidth = PenWidth;
            hiddenEntityItem.CrossLinePenPattern = PenPattern;

            Math.Mesh sideFaceMesh = null;

            // Hidden lines are produced only when the part is shown and all three of the following
            // are off: HideShowPart, HL_NoneHiddenLine and the entity's FinishedHiddenLine.
            if (!NoneShowPart)
            {
                if ((!HideShowPart) &&
                    (!HL_NoneHiddenLine) &&
                    (!hiddenEntity.FinishedHiddenLine))
                {
                    var hiddenLine = new HiddenLine();

                    hiddenLine.PenColor = PenColor;
                    hiddenLine.PenWidth = PenWidth;
                    hiddenLine.PenPattern = PenPattern;

                    sideFaceMesh = null;
                    // The hidden line goes in as the show item with null as the hide item, so only
                    // the show list is filled into it. sideFaceMesh comes back filled for the
                    // hatch step that follows.
                    AddDrawItemTo(
                        hiddenLine,
                        null,
                        shapeOfLower,
                        centerOfUpper,
                        widthOfUpper,
                        heightOfUpper,
                        straight1,
                        straight2,
                        ref sideFaceMesh);

                    hiddenEntityItem.HiddenLines.Add(hiddenLine);

                    // The hatch follows the same rules as in AddDrawItemsToDrawEntity: a non-zero
                    // style, a non-null style from GetHatchStyle, pattern 1, and a pen width from
                    // GetDrawingHatchPenWidth.
                    if (HatchStyle != 0)
                    {
                        var hp = HatchPitch;
                        var hs = HatchStyle;
                        var hatchStyle = Application.HatchStyles.GetHatchStyle(hs, hp);
                        if (hatchStyle != null)
                        {
                            var hl = new HiddenLine();
                            hl.PenColor = PenColor;
                            hl.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
                            hl.PenPattern = 1;

                            if (sideFaceMesh == null)
                            {
                                var divideSetting = Calc.DefaultDivideSetting;
                                var meshValue = new Math.Mesh();
                                int count1 = 0, count2 = 0, count3 = 0, count4 = 0;
                                bool edgeOfRightLower = false, edgeOfLeftLower = false, edgeOfRightUpper = false, edgeOfLeftUpper = false;
                                DuctPartsCreator.AddMeshTortevex(
                                    meshValue,
                                    divideSetting,
                                    shapeOfLower,
                                    centerOfUpper,
                                    widthOfUpper,
                                    heightOfUpper,
                                    straight1,
                                    straight2,
                                    ref count1,
                                    ref count2,
                                    ref count3,
                                    ref count4,
                                    ref edgeOfRightLower,
                                    ref edgeOfLeftLower,
                                    ref edgeOfRightUpper,
                                    ref edgeOfLeftUpper);

                                sideFaceMesh = meshValue;
                            }

                            hl.AddHatch(sideFaceMesh, hatchStyle);
                            hiddenEntityItem.HiddenLines.Add(hl);
                        }
                    }
                }
            }

            // The hide mesh is built from a new clone with a gap of 0, after which DeleteBackFace
            // and then PurgeVertex run on it. It is a separate object from sideFaceMesh, on which
            // DeleteBackFace is not called.
            var hiddenMesh = CreateHideMesh(drawingSurface, 0);
            hiddenMesh.DeleteBackFace();
            hiddenMesh.PurgeVertex();

            // The same hiddenMesh object can go into four lists (HideMeshes, CrossLineMeshes,
            // HideMeshesInEntity and CrossLineMeshesInEntity), each gated by its own HL_ flag. A
            // later change made to it through one list is seen through all the others.
            if (!HL_NoneHideMesh)
            {
                hiddenEntityItem.HideMeshes.Add(hiddenMesh);
                if (!HL_NoneGapHideMesh)
                {
                    // A gap mesh is added only for a positive hiddenEntity.Gap, and only when
                    // HideMeshes is in use. It comes from CreateHideMesh with that gap, so it is
                    // the enlarged body built there, and it gets the same back-face and vertex
                    // passes.
                    var gap = hiddenEntity.Gap;
                    if (gap > 0)
                    {
                        var gapHiddenMesh = CreateHideMesh(drawingSurface, gap);
                        gapHiddenMesh.DeleteBackFace();
                        gapHiddenMesh.PurgeVertex();
                        hiddenEntityItem.GapHideMeshes.Add(gapHiddenMesh);
                    }
                }
            }

            if (!HL_NoneCrossLineMesh)
            {
                hiddenEntityItem.CrossLineMeshes.Add(hiddenMesh);
            }

            if (!HL_NoneHideMeshInEntity)
            {
                hiddenEntityItem.HideMeshesInEntity.Add(hiddenMesh);
            }

            if (!HL_NoneCrossLineMeshInEntity)
            {
                hiddenEntityItem.CrossLineMeshesInEntity.Add(hiddenMesh);
            }

            // The item is added even when every flag has opted out, so the entity receives one
            // entry from each call.
            hiddenEntity.Add(hiddenEntityItem);
        }

        /// <summary>
        /// 陰影メッシュを取得する
        /// </summary>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            // A part that is not shown, or is drawn hidden, adds no shading item at all.
            if (NoneShowPart || HideShowPart)
            {
                return;
            }

            var shadingItem = new ShadingItem();
            // Shading uses CGColor, not the pen color, together with the base ShadingAlphaType.
            shadingItem.Color = CGColor;
            shadingItem.AlphaType = ShadingAlphaType;

            // Shading builds from the untransformed fields with the shading divide setting. The
            // counts and flags from AddMeshTortevex must be passed on unchanged to
            // AddShadingItemsTortevex.
            var divideSetting = Application.ShadingSettings.DivideSetting;
            var mesh = new Math.Mesh();
            int count1 = 0, count2 = 0, count3 = 0, count4 = 0;
            bool edgeOfRightLower = false, edgeOfLeftLower = false, edgeOfRightUpper = false, edgeOfLeftUpper = false;
            DuctPartsCreator.AddMeshTortevex(
                mesh,
                divideSetting,
                ShapeOfLower,
                CenterOfUpper,
                WidthOfUpper,
                HeightOfUpper,
                Straight1,
                Straight2,
                ref count1,
                ref count2,
                ref count3,
                ref count4,
                ref edgeOfRightLower,
                ref edgeOfLeftLower,
                ref edgeOfRightUpper,
                ref edgeOfLeftUpper);

            // The lower rectangle's Normal and Vector are passed along with the mesh and with the
            // counts and flags from the call above.
            DuctPartsCreator.AddShadingItemsTortevex(
                shadingEntity,
                createSettings,
                mesh,
                ShapeOfLower.Normal,
                ShapeOfLower.Vector,
                count1,
                count2,
                count3,
                count4,
                edgeOfRightLower,
                edgeOfLeftLower,
                edgeOfRightUpper,
                edgeOfLeftUpper,
                shadingItem);

            // Normals are recalculated only after AddShadingItemsTortevex has added its content,
            // and the item is added to the entity last.
            shadingItem.ReCalcNormal(true);
            shadingEntity.Add(shadingItem);
        }

        /// <summary>
        /// プリミティブを2次元分解する
        /// </summary>
        public override PrimitiveList Explode2D(
            Explode2DSettings explode2DSettings,
            EnvelopeData envelopeData)
        {
            Math.Mesh mesh = null;

            var Value = new PrimitiveList();

            // Culling comes first. If Contains3D reports the bounding box as Outside the range, an
            // empty list is returned; any other result continues.
            var boundingBox = GetBoundingBox();
            var contains = explode2DSettings.Range.Contains3D(boundingBox) != Math.Rectangle.ContainsRes.Outside;
            if (!contains)
            {
                return Value;
            }

            mesh = null;

            // Lines and hatch are exploded only when the part is shown, is not drawn hidden, and
            // the export is not paint-only, and in addition either hidden lines are not finished
            // or the primitive opts out. Unlike drawing, Explode2D uses the stored, untransformed
            // fields.
            if (!NoneShowPart)
            {
                if (!HideShowPart)
                {
                    if (!explode2DSettings.PaintOnly)
                    {
                        if ((!explode2DSettings.FinishedHiddenLine) ||
                            HL_NoneHiddenLine)
                        {
                            // PrimitiveCreator collects the outline as primitives in its List.
                            // Each one gets this primitive's HL_NoneHiddenLine before it is
                            // exploded with a null envelope, and the results are added to the
                            // output.
                            var p = new PrimitiveCreator();

                            p.PenColor = PenColor;
                            p.PenWidth = PenWidth;
                            p.PenPattern = PenPattern;

                            AddDrawItemTo(
                                p,
                                null,
                                ShapeOfLower,
                                CenterOfUpper,
                                WidthOfUpper,
                                HeightOfUpper,
                                Straight1,
                                Straight2,
                                ref mesh);

                            foreach (var prm in p.List)
                            {
                                prm.HL_NoneHiddenLine = HL_NoneHiddenLine;
                                Value.AddRange(prm.Explode2D(explode2DSettings, null));
                            }

                            if (HatchStyle != 0)
                            {
                                var hp = HatchPitch;
                                var hs = HatchStyle;
                                var hatchStyle = Application.HatchStyles.GetHatchStyle(hs, hp);
                                if (hatchStyle != null)
                                {
                                    var h = new PrimitiveCreator();
                                    h.PenColor = PenColor;
                                    h.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
                                    h.PenPattern = 1;

                                    // The mesh is built only if the outline step did not already
                                    // build it, from the same untransformed values with the
                                    // default divide setting.
                                    if (mesh == null)
                                    {
                                        var straight2 = Straight2;
                                        var straight1 = Straight1;
                                        var heightOfUpper = HeightOfUpper;
                                        var widthOfUpper = WidthOfUpper;
                                        var centerOfUpper = CenterOfUpper;
                                        var shapeOfLower = ShapeOfLower;
                                        var divideSetting = Calc.DefaultDivideSetting;

                                        var meshValue = new Math.Mesh();
                                        int count1 = 0, count2 = 0, count3 = 0, count4 = 0;
                                        bool edgeOfRightLower = false, edgeOfLeftLower = false, edgeOfRightUpper = false, edgeOfLeftUpper = false;
                                        DuctPartsCreator.AddMeshTortevex(
                                            meshValue,
                                            divideSetting,
                                            shapeOfLower,
                                            centerOfUpper,
                                            widthOfUpper,
                                            heightOfUpper,
                                            straight1,
                                            straight2,
                                            ref count1,
                                            ref count2,
                                            ref count3,
                                            ref count4,
                                            ref edgeOfRightLower,
                                            ref edgeOfLeftLower,
                                            ref edgeOfRightUpper,
                                            ref edgeOfLeftUpper);

                                        mesh = meshValue;
                                    }

                                    h.AddHatch(mesh, hatchStyle);

                                    foreach (var prm in h.List)
                                    {
                                        prm.HL_NoneHiddenLine = HL_NoneHiddenLine;
                                        Value.AddRange(prm.Explode2D(explode2DSettings, null));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Paint runs when ShowPaint is set, when NonePaint is off or AlwaysPaint overrides it,
            // and when the export is not paint-only or AlwaysPaint is off. Traced: PaintOnly true
            // with AlwaysPaint true skips paint; PaintOnly true with AlwaysPaint false paints only
            // if NonePaint is off.
            if (ShowPaint)
            {
                if ((!explode2DSettings.NonePaint) || AlwaysPaint)
                {
                    if ((!explode2DSettings.PaintOnly) || (!AlwaysPaint))
                    {
                        var p = new PrimitiveCreator();
                        p.PenColor = PenColor;
                        p.AlphaPaint = AlphaPaint;
                        p.AlwaysPaint = AlwaysPaint;

                        if (mesh == null)
                        {
                            var straight2 = Straight2;
                            var straight1 = Straight1;
                            var heightOfUpper = HeightOfUpper;
                            var widthOfUpper = WidthOfUpper;
                            var centerOfUpper = CenterOfUpper;
                            var shapeOfLower = ShapeOfLower;
                            var divideSetting = Calc.DefaultDivideSetting;
                            var meshValue = new Math.Mesh();
                            int count1 = 0, count2 = 0, count3 = 0, count4 = 0;
                            bool edgeOfRightLower = false, edgeOfLeftLower = false, edgeOfRightUpper = false, edgeOfLeftUpper = false;
                            DuctPartsCreator.AddMeshTortevex(
                                meshValue,
                                divideSetting,
                                shapeOfLower,
                                centerOfUpper,
                                widthOfUpper,
                                heightOfUpper,
                                straight1,
                                straight2,
                                ref count1,
                                ref count2,
                                ref count3,
                                ref count4,
                                ref edgeOfRightLower,
                                ref edgeOfLeftLower,
                                ref edgeOfRightUpper,
                                ref edgeOfLeftUpper);

                            mesh = meshValue;
                        }

                        p.AddPaint(mesh);

                        // Paint primitives are exploded without copying HL_NoneHiddenLine onto
                        // them, unlike the outline and hatch primitives.
                        foreach (var prm in p.List)
                        {
                            Value.AddRange(prm.Explode2D(explode2DSettings, null));
                        }
                    }
                }
            }

            return Value;
        }

        /// <summary>
        /// 探査点をサーチポイントに追加する
        /// </summary>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            // 外殻
            for (var i = 0; i < 4; i++)
            {
                // The four get_Edge points of the lower rectangle, and then of the upper one, are
                // always added. Each pass rectangle adds four more only when its straight length
                // is non-zero, giving 8 to 16 points in total.
                var p = ShapeOfLower.get_Edge(i);
                searchPoints.AddPrimitivePoint(p, drawingSurface);
            }

            for (var i = 0; i < 4; i++)
            {
                // ShapeOfUpper is a computed property, so it is rebuilt on every iteration. The
                // result is the same each time.
                var rb = ShapeOfUpper;
                var p = rb.get_Edge(i);
                searchPoints.AddPrimitivePoint(p, drawingSurface);
            }

            // With Straight1 at 0 and a non-zero vn, t1 would be 0 and ShapeOfPassLower would
            // equal the lower rectangle, repeating its points. The check also keeps the
            // pass-rectangle division out of use in that case.
            if (Straight1 != 0)
            {
                for (var i = 0; i < 4; i++)
                {
                    var rb = ShapeOfPassLower;
                    var p = rb.get_Edge(i);
                    searchPoints.AddPrimitivePoint(p, drawingSurface);
                }
            }

            if (Straight2 != 0)
            {
                for (var i = 0; i < 4; i++)
                {
                    // As above, ShapeOfPassUpper is recomputed on each iteration, and its points
                    // are skipped when Straight2 is 0.
                    var rb = ShapeOfPassUpper;
                    var p = rb.get_Edge(i);
                    searchPoints.AddPrimitivePoint(p, drawingSurface);
                }
            }
        }

        /// <summary>
        /// プリミティブの外形境界ボックスを得る
        /// </summary>
        public override Box GetBoundingBox()
        {
            // upper comes from DuctPartsCreator.GetShapeOfUpper, not from the ShapeOfUpper
            // property. For each of six directions (±Vector, ±YVector and ±Normal of the lower
            // rectangle), the code keeps whichever of the upper or lower extreme lies further out,
            // and prefers the upper one on a tie. Only the two end rectangles count; the pass
            // rectangles are not considered.
            var upper = ValleLia.Primitives.DuctPartsCreator.GetShapeOfUpper(
                ShapeOfLower,
                CenterOfUpper,
                WidthOfUpper,
                HeightOfUpper);

            var right = ShapeOfLower.Right;
            var ru = upper.Right - right;
            Math.Point rightPoint;
            // Example: if upper.Right lies 50 behind the lower Right along Vector, the component
            // is negative and the lower Right is kept. If it lies exactly on it, the zero result
            // picks the upper one.
            if (ru.ComponentsOfVector(ShapeOfLower.Vector) >= 0)
            {
                rightPoint = upper.Right;
            }
            else
            {
                rightPoint = ShapeOfLower.Right;
            }

            // The left side is tested along −Vector, so a point further out to the left gives a
            // non-negative component and wins.
            var vl = -ShapeOfLower.Vector;
            var left = ShapeOfLower.Left;
            var lu = upper.Left - left;
            Math.Point leftPoint;
            if (lu.ComponentsOfVector(vl) >= 0)
            {
                leftPoint = upper.Left;
            }
            else
            {
                leftPoint = ShapeOfLower.Left;
            }

            // Top and bottom repeat the same test along +YVector and −YVector of the lower
            // rectangle.
            var vt = ShapeOfLower.YVector;
            var top = ShapeOfLower.Top;
            var tu = upper.Top - top;
            Math.Point topPoint;
            if (tu.ComponentsOfVector(vt) >= 0)
            {
                topPoint = upper.Top;
            }
            else
            {
                topPoint = ShapeOfLower.Top;
            }

            var vb = -ShapeOfLower.YVector;
            var bottom = ShapeOfLower.Bottom;
            var bu = upper.Bottom - bottom;
            Math.Point bottomPoint;
            if (bu.ComponentsOfVector(vb) >= 0)
            {
                bottomPoint = upper.Bottom;
            }
            else
            {
                bottomPoint = ShapeOfLower.Bottom;
            }

            // centerLowerPoint ends up as whichever center lies further along +Normal, and
            // centerUpperPoint as whichever lies further along −Normal. Either one can come from
            // either end.
            var centerLower = upper.Center - ShapeOfLower.Center;
            Math.Point centerLowerPoint;
            if (centerLower.ComponentsOfVector(ShapeOfLower.Normal) >= 0)
            {
                centerLowerPoint = upper.Center;
            }
            else
            {
                centerLowerPoint = ShapeOfLower.Center;
            }

            var vp = -ShapeOfLower.Normal;
            var centerUpper = upper.Center - ShapeOfLower.Center;
            Math.Point centerUpperPoint;
            if (centerUpper.ComponentsOfVector(vp) >= 0)
            {
                centerUpperPoint = upper.Center;
            }
            else
            {
                centerUpperPoint = ShapeOfLower.Center;
            }

            var Value = new Box();
            Value.Vector = ShapeOfLower.Vector;
            Value.Normal = ShapeOfLower.Normal;
            // Width, Height and Depth are the spans between the chosen points along Vector,
            // YVector and Normal, so all three are measured in the lower rectangle's axes.
            Value.Width = (rightPoint - leftPoint).ComponentsOfVector(ShapeOfLower.Vector);
            Value.Height = (topPoint - bottomPoint).ComponentsOfVector(ShapeOfLower.YVector);
            Value.Depth = (centerLowerPoint - centerUpperPoint).ComponentsOfVector(ShapeOfLower.Normal);

            // The center adds up the midpoint components along Vector and YVector with the
            // component of centerUpperPoint along Normal. Along the normal it uses that point, not
            // a midpoint.
            var vpc = ShapeOfLower.Normal * centerUpperPoint.ComponentsOfVector(ShapeOfLower.Normal);
            var vyc = ShapeOfLower.YVector * ((topPoint + bottomPoint) * 0.5).ComponentsOfVector(ShapeOfLower.YVector);
            var vxc = ShapeOfLower.Vector * ((rightPoint + leftPoint) * 0.5).ComponentsOfVector(ShapeOfLower.Vector);
            Value.Center = vxc + vyc + vpc;

            return Value;
        }

        /// <summary>
        /// プリミティブを移動する
        /// </summary>
        public override void Move(Math.Point vector)
        {
            // Only ShapeOfLower and CenterOfUpper carry position, so a move leaves the sizes and
            // straight lengths as they are.
            ShapeOfLower += vector;
            CenterOfUpper += vector;
        }

        /// <summary>
        /// プリミティブを回転する
        /// </summary>
        public override void Rotate(Matrix mat)
        {
            // Rotation also touches only the lower rectangle and the upper center. The upper
            // rectangle follows because ShapeOfUpper takes its orientation from the rotated lower
            // rectangle.
            ShapeOfLower *= mat;
            CenterOfUpper *= mat;
        }

        /// <summary>
        /// プリミティブを拡大縮小する
        /// </summary>
        public override void Scale(double scale)
        {
            ShapeOfLower *= scale;
            CenterOfUpper *= scale;
            // Every length scales by the same factor as the two positions, so a scaled clone keeps
            // its proportions. Example: with a scale of 2, an upper width of 300 becomes 600 and a
            // Straight1 of 50 becomes 100.
            WidthOfUpper = WidthOfUpper * scale;
            HeightOfUpper = HeightOfUpper * scale;
            Straight1 = Straight1 * scale;
            Straight2 = Straight2 * scale;
        }

        /// <summary>
        /// プリミティブを反転する
        /// </summary>
        public override void Reverse(bool x, bool y, bool z)
        {
            // Mirroring works on the two stored geometric values; the widths, heights and straight
            // lengths are not touched.
            ShapeOfLower.Reverse(x, y, z);
            CenterOfUpper.Reverse(x, y, z);
        }

        /// <summary>
        /// プリミティブのパラメトリックポイントを得る
        /// </summary>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
        }



        /// <summary>
        /// プリミティブのパラメトリック軸を得る
        /// </summary>
        public override void GetParametricAxisParameter(
            Math.Point[] vectorBaseAxis,
            ParameterAxis axis,
            string targetName,
            SettingsProvider parameter)
        {
        }

        /// <summary>
        /// 線色を取得する
        /// </summary>
        public override short GetPenColor()
        {
            // These accessors read or write the public fields directly, with no validation or
            // range checks.
            return PenColor;
        }

        /// <summary>
        /// 線幅を取得する
        /// </summary>
        public override short GetPenWidth()
        {
            return PenWidth;
        }

        /// <summary>
        /// 線種を取得する
        /// </summary>
        public override short GetPenPattern()
        {
            return PenPattern;
        }

        /// <summary>
        /// ハッチングスタイルを取得する
        /// </summary>
        public override short GetHatchStyle()
        {
            return HatchStyle;
        }

        /// <summary>
        /// ハッチングピッチを取得する
        /// </summary>
        public override float GetHatchPitch()
        {
            return HatchPitch;
        }

        /// <summary>
        /// ハッチング線幅を取得する
        /// </summary>
        public override short GetHatchWidth()
        {
            return HatchWidth;
        }

        /// <summary>
        /// CGカラーを取得する
        /// </summary>
        public override uint GetCGColor()
        {
            return CGColor;
        }

        /// <summary>
        /// 線色を設定する
        /// </summary>
        public override void SetPenColor(short penColor)
        {
            // Setters store the value exactly as given, without checks.
            PenColor = penColor;
        }

        /// <summary>
        /// 線幅を設定する
        /// </summary>
        public override void SetPenWidth(short penWidth)
        {
            PenWidth = penWidth;
        }

        /// <summary>
        /// 線種を設定する
        /// </summary>
        public override void SetPenPattern(short penPattern)
        {
            PenPattern = penPattern;
        }

        /// <summary>
        /// ハッチングスタイルを設定する
        /// </summary>
        public override void SetHatchStyle(short hatchStyle)
        {
            HatchStyle = hatchStyle;
        }

        /// <summary>
        /// ハッチングピッチを設定する
        /// </summary>
        public override void SetHatchPitch(float hatchPitch)
        {
            HatchPitch = hatchPitch;
        }

        /// <summary>
        /// ハッチング線幅を設定する
        /// </summary>
        public override void SetHatchWidth(short hatchWidth)
        {
            HatchWidth = hatchWidth;
        }

        /// <summary>
        /// CGカラーを設定する
        /// </summary>
        public override void SetCGColor(uint cgColor)
        {
            CGColor = cgColor;
        }

        /// <summary>
        /// 基準点を返す
        /// </summary>
        public override Math.Point GetBasePoint()
        {
            // The lower rectangle's center is the reference point, the same value that Read and
            // Write store under CenterOfLower.
            return ShapeOfLower.Center;
        }

        /// <summary>
        /// プリミティブがほぼ同じか
        /// </summary>
        public override bool IsNear(Primitive primitive, double epsilon)
        {
            // Another primitive type never matches. Only geometry is compared: the lower
            // rectangle, the upper width and height and both straight lengths use epsilon, while
            // CenterOfUpper.IsNear is called without it. Pen, hatch and CG color are not compared,
            // so two ducts that differ only in style count as near.
            if (!(primitive is DuctTortevex ts))
                return false;

            if (!ShapeOfLower.IsNear(ts.ShapeOfLower, epsilon))
            {
                return false;
            }

            if (!CenterOfUpper.IsNear(ts.CenterOfUpper))
            {
                return false;
            }

            if (!Calc.IsNearValue(WidthOfUpper, ts.WidthOfUpper, epsilon))
            {
                return false;
            }

            if (!Calc.IsNearValue(HeightOfUpper, ts.HeightOfUpper, epsilon))
            {
                return false;
            }

            if (!Calc.IsNearValue(Straight1, ts.Straight1, epsilon))
            {
                return false;
            }

            if (!Calc.IsNearValue(Straight2, ts.Straight2, epsilon))
            {
                return false;
            }

            return true;
        }
    }
}
