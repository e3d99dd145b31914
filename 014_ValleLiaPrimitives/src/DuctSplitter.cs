/*
 * Models a duct splitter as a lower rectangle with right and left side sections, an upper section
 * and two elbows, all held as public fields, and turns those fields into meshes, line items,
 * hatching, paint, shading items and 2D primitives. CreateMeshSideFace is the shared builder: it
 * appends a right elbow, a left elbow and the main duct body to one mesh, and the public
 * CreateMesh, drawing, hidden-line and 2D explode paths all call it. The drawing and hidden-line
 * paths first clone the primitive, then rotate and scale the clone to the drawing surface. The
 * shading, explode, search-point and bounding-box paths read the stored fields directly. Copy,
 * Read, Write, GetParameter and SetParameter each list the fields one by one, and Move, Rotate,
 * Scale and Reverse transform the positional ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Shading;

namespace ValleLia.Primitives
{
    /// <summary>
    /// Copy, Read, Write, GetParameter and SetParameter each name every field explicitly, and the
    /// transform methods name every positional or length field, so a new field is carried by none
    /// of them until it is added to each by hand. The right and left sections have matching field
    /// sets.
    /// </summary>
    [Serializable]
    public class DuctSplitter  : Primitive
    {
        // 線分図色番号
        public short PenColor;
        // 線分図線太さ
        public short PenWidth;
        // 図面線分種
        public short PenPattern;

        // ハッチングスタイル
        public short HatchStyle;

        // ハッチングピッチ
        public float HatchPitch;

        // ハッチングの線太さ
        public short HatchWidth;

        // CG色
        public uint CGColor;

        // ダクト下側
        public ValleLia.Math.Rectangle ShapeOfLower;

        // ダクトを直線にフラグ
        public DuctPartsCreator.StraightTypeFlag StraightType;

        // ダクト下側右幅
        public double WidthOfLowerRight;

        // ダクト下側左幅
        public double WidthOfLowerLeft;

        // ダクト上側中心
        public ValleLia.Math.Point CenterOfUpper;

        // ダクト上側幅
        public double WidthOfUpper;

        // ダクト上側高さ
        public double HeightOfUpper;

        // ダクト上側の直線長
        public double StraightOfUpper;

        // ダクト右の中心
        public ValleLia.Math.Point CenterOfRight;

        // ダクト右の幅
        public double WidthOfRight;

        // ダクト右の高さ
        public double HeightOfRight;

        // ダクト右の角度
        public double AngleOfRight;

        // ダクト右断面の最小半径
        public double RadiusOfRight;

        // ダクト左の中心
        public ValleLia.Math.Point CenterOfLeft;

        // ダクト左の幅
        public double WidthOfLeft;

        // ダクト左の高さ
        public double HeightOfLeft;

        // ダクト左の角度
        public double AngleOfLeft;

        // ダクト左断面の最小半径
        public double RadiusOfLeft;

        // 形状の有無確認
        public bool IsEnableShape
        {
            // Reports whether the current fields form a buildable shape by calling
            // DuctPartsCreator.AddMeshMainDuct directly with a null mesh, so the call's bool
            // return value is the whole result. It reads the stored, untransformed fields, uses
            // the shading divide setting rather than Calc.DefaultDivideSetting, and needs no clone
            // or drawing surface.
            get
            {
                // The four segment counters exist only because AddMeshMainDuct takes them by ref;
                // whatever it leaves in them is dropped when the getter returns.
                int segNothing = 0;
                int segNone = 0;
                int segNormal = 0;
                int segFine = 0;

                // Both lower-side flags are true, as in CreateMeshSideFace, but the right and left
                // elbow lengths go in as 0 here. CreateMeshSideFace instead passes the
                // min-width-plus-radius lengths it computed for the elbows, so the two calls
                // differ in those arguments and in the divide setting.
                return DuctPartsCreator.AddMeshMainDuct(
                    null,
                    Application.ShadingSettings.DivideSetting,
                    ShapeOfLower,
                    true,
                    WidthOfLowerRight,
                    0,
                    true,
                    WidthOfLowerLeft,
                    0,
                    CenterOfUpper,
                    WidthOfUpper,
                    HeightOfUpper,
                    StraightOfUpper,
                    StraightType,
                    CenterOfRight,
                    WidthOfRight,
                    HeightOfRight,
                    AngleOfRight,
                    RadiusOfRight,
                    0,
                    0,
                    CenterOfLeft,
                    WidthOfLeft,
                    HeightOfLeft,
                    AngleOfLeft,
                    RadiusOfLeft,
                    0,
                    0,
                    ref segNothing,
                    ref segNone,
                    ref segNormal,
                    ref segFine);
            }
        }

        // ２次元又は３次元
        public override bool Is2D
        {
            get
            {
                // The duct has depth along ShapeOfLower.Normal, which GetBoundingBox measures, and
                // the primitive reports itself as 3D unconditionally.
                return false;
            }
        }

        // 隠面用のメッシュを作る
        private ValleLia.Math.Mesh CreateHideMesh(ValleLia.Drawing.IDrawingSurface drawingSurface, double gap)
        {
            // 対象プリミティブ複製
            DuctSplitter clone = this.Clone() as DuctSplitter;
            // サーフェイスに状態を合わせる。
            if (drawingSurface != null)
            {
                // 移動＋回転
                ValleLia.Math.Matrix matrix = drawingSurface.TransformMatrix;
                // 回転
                clone.Rotate(matrix);
                // スケール
                clone.Scale(drawingSurface.TransformScale);
            }

            // 隠線の隙間からダクト下側
            clone.ShapeOfLower.Center -= clone.ShapeOfLower.Normal * gap;
            // 隠線の隙間の２倍
            double gap2 = gap * 2;
            // ダクト下側高さ
            clone.ShapeOfLower.Height += gap2;
            // ダクト下側幅
            clone.ShapeOfLower.Width += gap2;

            // ダクト上側高さ
            double heightOfUpper = clone.HeightOfUpper + gap2;
            // CreateHideMesh enlarges the clone by the hidden-line gap before meshing. The lower
            // rectangle's center was pushed back by gap along its normal, and the lower and upper
            // rectangles each gain 2 × gap in width and height, which is gap on each side of a
            // centred rectangle. With gap 2 and an upper section of 300 × 200, the hide mesh uses
            // 304 × 204. With gap 0, as AddHiddenItemsToHiddenEntity passes for its main hide
            // mesh, every size stays as transformed.
            clone.HeightOfUpper = heightOfUpper;
            // ダクト上側幅
            double widthOfUpper = clone.WidthOfUpper + gap2;
            // The adjusted size is kept in a local as well, because CreateMeshSideFace below
            // receives the locals for the upper, right and left sizes and the clone fields for
            // everything else; in this method both hold the same value.
            clone.WidthOfUpper = widthOfUpper;

            // ダクト右の高さ
            double heightOfRight = clone.HeightOfRight + gap;
            // The right and left sections grow by gap alone, not by 2 × gap as the lower and upper
            // rectangles do. With gap 2, a right section of 150 × 100 becomes 152 × 102.
            clone.HeightOfRight = heightOfRight;
            // ダクト右の幅
            double widthOfRight = clone.WidthOfRight + gap;
            clone.WidthOfRight = widthOfRight;

            // ダクト左の高さ
            double heightOfLeft = clone.HeightOfLeft + gap;
            clone.HeightOfLeft = heightOfLeft;
            // ダクト左の幅
            double widthOfLeft = clone.WidthOfLeft + gap;
            clone.WidthOfLeft = widthOfLeft;

            // ダクト右断面の半径
            double radiusOfRight = clone.RadiusOfRight - gap;
            // Elbow radii shrink by gap while the sections around them grow: a radius of 50 with
            // gap 2 becomes 48.
            clone.RadiusOfRight = radiusOfRight;
            // ダクト左断面の半径
            double radiusOfLeft = clone.RadiusOfLeft - gap;
            clone.RadiusOfLeft = radiusOfLeft;

            // ここで半径が0にならないようにしないと、円弧かどうか判定できなくなる。
            if (RadiusOfRight > 0 && radiusOfRight <= 0)
            {
                // The test reads this instance's RadiusOfRight, the value before rotation and
                // scaling, together with the shrunken clone value. A positive radius that drops to
                // zero or below is pinned to 0.01; for example, radius 1 with gap 2 gives -1,
                // which becomes 0.01. A radius that starts at 0 or below is left as computed.
                clone.RadiusOfRight = 0.01;
            }

            // The same clamp for the left elbow, tested on this instance's RadiusOfLeft and
            // applied to the clone.
            if (RadiusOfLeft > 0 && radiusOfLeft <= 0)
            {
                clone.RadiusOfLeft = 0.01;
            }

            // 調整した状態からメッシュを作る。
            return CreateMeshSideFace(
                Calc.DefaultDivideSetting,
                clone.ShapeOfLower,
                clone.WidthOfLowerRight,
                clone.WidthOfLowerLeft,
                clone.CenterOfUpper,
                widthOfUpper,
                heightOfUpper,
                clone.StraightOfUpper,
                clone.StraightType,
                clone.CenterOfRight,
                widthOfRight,
                heightOfRight,
                clone.AngleOfRight,
                clone.RadiusOfRight,
                clone.CenterOfLeft,
                widthOfLeft,
                heightOfLeft,
                clone.AngleOfLeft,
                clone.RadiusOfLeft);
        }

        // メッシュから図面アイテムを作る。
        private void AddDrawItemTo(
            IAddDrawItem showItem,
            IAddDrawItem hideItem,
            ValleLia.Math.Rectangle shapeOfLower,
            double widthOfLowerRight, 
            double widthOfLowerLeft, 
            ValleLia.Math.Point centerOfUpper,
            double widthOfUpper,
            double heightOfUpper,
            double straightOfUpper,
            DuctPartsCreator.StraightTypeFlag straightType,
            ValleLia.Math.Point centerOfRight, 
            double widthOfRight,
            double heightOfRight,
            double angleOfRight,
            double radiusOfRight,
            ValleLia.Math.Point centerOfLeft, 
            double widthOfLeft,
            double heightOfLeft,
            double angleOfLeft,
            double radiusOfLeft,
            ref ValleLia.Math.Mesh sideFaceMesh)
        {
            // AddDrawItemTo takes the mesh by ref and builds it with Calc.DefaultDivideSetting
            // only when the caller passes null. The caller therefore gets the built mesh back and
            // can reuse it across calls. The shape values arrive as parameters, so a caller can
            // pass values that are already transformed.
            if (sideFaceMesh == null)
            {
                sideFaceMesh = CreateMeshSideFace(
                    Calc.DefaultDivideSetting,
                    shapeOfLower,
                    widthOfLowerRight, 
                    widthOfLowerLeft, 
                    centerOfUpper, 
                    widthOfUpper,
                    heightOfUpper,
                    straightOfUpper,
                    straightType,
                    centerOfRight, 
                    widthOfRight,
                    heightOfRight,
                    angleOfRight,
                    radiusOfRight,
                    centerOfLeft, 
                    widthOfLeft,
                    heightOfLeft,
                    angleOfLeft,
                    radiusOfLeft);
            }

            // A list is allocated only for an item that exists, so GetDrawLine receives null for
            // any category with no item to take it.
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

            sideFaceMesh.GetDrawLine(
                showList,
                hideList);

            // Only showItem receives polylines in this method; hideItem only decides whether
            // hideList is allocated for GetDrawLine.
            if (showItem != null)
            {
                showItem.AddPolyline(showList);
            }
        }

        // メッシュを作る。
        public override ValleLia.Math.Mesh CreateMesh(ValleLia.Math.DivideSetting divideSetting)
        {
            // CreateMesh snapshots every field into a local and forwards to CreateMeshSideFace
            // with the caller's divide setting. No clone is made and no surface transform is
            // applied, so the mesh is in the primitive's stored coordinates, unlike the meshes
            // built inside AddDrawItemsToDrawEntity and AddHiddenItemsToHiddenEntity.
            double radiusOfLeft = RadiusOfLeft;
            double angleOfLeft = AngleOfLeft;
            double heightOfLeft = HeightOfLeft;
            double widthOfLeft = WidthOfLeft;
            ValleLia.Math.Point centerOfLeft = CenterOfLeft;
            double radiusOfRight = RadiusOfRight;
            double angleOfRight = AngleOfRight;
            double heightOfRight = HeightOfRight;
            double widthOfRight = WidthOfRight;
            ValleLia.Math.Point centerOfRight = CenterOfRight;
            DuctPartsCreator.StraightTypeFlag straightType = StraightType;
            double straightOfUpper = StraightOfUpper;
            double heightOfUpper = HeightOfUpper;
            double widthOfUpper = WidthOfUpper;
            ValleLia.Math.Point centerOfUpper = CenterOfUpper;
            double widthOfLowerLeft = WidthOfLowerLeft;
            double widthOfLowerRight = WidthOfLowerRight;
            ValleLia.Math.Rectangle shapeOfLower = ShapeOfLower;

            return CreateMeshSideFace(divideSetting, shapeOfLower, widthOfLowerRight, widthOfLowerLeft, centerOfUpper, widthOfUpper, heightOfUpper, straightOfUpper, straightType, centerOfRight,
                widthOfRight, heightOfRight, angleOfRight, radiusOfRight, centerOfLeft, widthOfLeft, heightOfLeft, angleOfLeft, radiusOfLeft);
        }

        // 面図をメッシュで作る
        private static ValleLia.Math.Mesh CreateMesh(
            ValleLia.Math.DivideSetting divideSetting,
            ValleLia.Math.Rectangle shapeOfLower,
            double widthOfLowerRight, 
            double widthOfLowerLeft, 
            ValleLia.Math.Point centerOfUpper,
            double widthOfUpper,
            double heightOfUpper,
            double straightOfUpper,
            DuctPartsCreator.StraightTypeFlag straightType,
            ValleLia.Math.Point centerOfRight, 
            double widthOfRight,
            double heightOfRight,
            double angleOfRight,
            double radiusOfRight,
            ValleLia.Math.Point centerOfLeft, 
            double widthOfLeft,
            double heightOfLeft,
            double angleOfLeft,
            double radiusOfLeft)
        {
            // This static overload forwards its arguments unchanged, so its result is the same as
            // a direct CreateMeshSideFace call.
            return CreateMeshSideFace(divideSetting, shapeOfLower, widthOfLowerRight, widthOfLowerLeft, centerOfUpper, widthOfUpper, heightOfUpper, straightOfUpper, straightType, centerOfRight,
                widthOfRight, heightOfRight, angleOfRight, radiusOfRight, centerOfLeft, widthOfLeft, heightOfLeft, angleOfLeft, radiusOfLeft);
        }

        // 面図をメッシュで作る
        private static ValleLia.Math.Mesh CreateMeshSideFace(
            ValleLia.Math.DivideSetting divideSetting,
            ValleLia.Math.Rectangle shapeOfLower,
            double widthOfLowerRight, 
            double widthOfLowerLeft, 
            ValleLia.Math.Point centerOfUpper,
            double widthOfUpper,
            double heightOfUpper,
            double straightOfUpper,
            DuctPartsCreator.StraightTypeFlag straightType,
            ValleLia.Math.Point centerOfRight, 
            double widthOfRight,
            double heightOfRight,
            double angleOfRight,
            double radiusOfRight,
            ValleLia.Math.Point centerOfLeft, 
            double widthOfLeft,
            double heightOfLeft,
            double angleOfLeft,
            double radiusOfLeft)
        {
            // CreateMeshSideFace fills one new mesh in three steps. First comes the right elbow
            // between the lower-right and right rectangles, then the left elbow between the
            // lower-left and left rectangles, then the main duct body. The elbow lengths computed
            // here are handed to AddMeshMainDuct, so the elbows and the body are built from the
            // same length values.
            ValleLia.Math.Mesh mesh = new ValleLia.Math.Mesh();

            // ダクト下側右四角
            ValleLia.Math.Rectangle shapeOfLowerRight =
                DuctPartsCreator.GetShapeOfLowerRight(shapeOfLower, widthOfLowerRight, true, widthOfLowerLeft, widthOfUpper, widthOfRight, widthOfLeft);
            // ダクト右四角
            ValleLia.Math.Rectangle shapeOfRight =
                DuctPartsCreator.GetShapeOfRight(shapeOfLower, centerOfRight, widthOfRight, heightOfRight, angleOfRight);

            // ダクト右折曲メッシュを作る
            double lengthOfRight = System.Math.Min(shapeOfLowerRight.Width, shapeOfRight.Width) + radiusOfRight;
            // The elbow length is the narrower of the two joined rectangle widths plus the bend
            // radius. For example, lower-right width 300, right width 200 and radius 50 give
            // min(300, 200) + 50 = 250. A radius of 0 leaves just the narrower width.
            DuctPartsCreator.AddMeshElbow(mesh, divideSetting, shapeOfLowerRight, shapeOfRight, radiusOfRight, lengthOfRight);

            // ダクト下側左四角
            ValleLia.Math.Rectangle shapeOfLowerLeft =
                DuctPartsCreator.GetShapeOfLowerLeft(shapeOfLower, true, widthOfLowerRight, widthOfLowerLeft, widthOfUpper, widthOfRight, widthOfLeft);
            // ダクト左四角
            ValleLia.Math.Rectangle shapeOfLeft =
                DuctPartsCreator.GetShapeOfLeft(shapeOfLower, centerOfLeft, widthOfLeft, heightOfLeft, angleOfLeft);

            // ダクト左折曲メッシュを作る
            double lengthOfLeft = System.Math.Min(shapeOfLowerLeft.Width, shapeOfLeft.Width) + radiusOfLeft;
            // The left elbow repeats the right-elbow steps with the left-hand rectangles, and its
            // triangles go into the same mesh before the body is appended.
            DuctPartsCreator.AddMeshElbow(mesh, divideSetting, shapeOfLowerLeft, shapeOfLeft, radiusOfLeft, lengthOfLeft);

            // Counters for AddMeshMainDuct's ref parameters. Here they are discarded, whereas the
            // shading path hands the same counters on to AddShadingItemsMainDuct.
            int segNothing = 0;
            int segNone = 0;
            int segNormal = 0;
            int segFine = 0;

            // ダクトのメッシュを作る
            DuctPartsCreator.AddMeshMainDuct(
                mesh,
                divideSetting,
                shapeOfLower,
                true,
                widthOfLowerRight,
                0,
                true,
                widthOfLowerLeft,
                0,
                centerOfUpper,
                widthOfUpper,
                heightOfUpper,
                straightOfUpper,
                straightType,
                centerOfRight,
                widthOfRight,
                heightOfRight,
                angleOfRight,
                radiusOfRight,
                lengthOfRight,
                0,
                centerOfLeft,
                widthOfLeft,
                heightOfLeft,
                angleOfLeft,
                radiusOfLeft,
                lengthOfLeft,
                0,
                ref segNothing,
                ref segNone,
                ref segNormal,
                ref segFine);

            // A new mesh is created on each call. Callers that need it for several outputs, such
            // as AddDrawItemsToDrawEntity, keep it in a local instead of calling again.
            return mesh;
        }

        // 自身の複製を作る。
        public override Primitive Clone()
        {
            // Clone creates an empty instance and relies on Copy for every field, so Copy alone
            // decides what a clone carries. The drawing, hidden-line and hide-mesh paths all
            // transform such a clone.
            DuctSplitter primitive = new DuctSplitter();
            primitive.Copy(this);

            return primitive;
        }

        // 他のプリミティブからコピー
        public override void Copy(
            Primitive sourcePrimitive)
        {
            // Base state is copied first, then this class's fields. When the source is some other
            // Primitive type, only the base part is copied and every duct field here keeps its
            // previous value.
            base.Copy(sourcePrimitive);

            DuctSplitter clone = sourcePrimitive as DuctSplitter;
            if (clone != null)
            {
                this.PenColor = clone.PenColor;
                this.PenWidth = clone.PenWidth;
                this.PenPattern = clone.PenPattern;
                this.HatchStyle = clone.HatchStyle;
                this.HatchPitch = clone.HatchPitch;
                this.HatchWidth = clone.HatchWidth;
                this.CGColor = clone.CGColor;
                this.ShapeOfLower = clone.ShapeOfLower;
                this.StraightType = clone.StraightType;
                this.WidthOfLowerRight = clone.WidthOfLowerRight;
                this.WidthOfLowerLeft = clone.WidthOfLowerLeft;
                this.WidthOfUpper = clone.WidthOfUpper;
                this.HeightOfUpper = clone.HeightOfUpper;
                this.CenterOfUpper = clone.CenterOfUpper;
                this.StraightOfUpper = clone.StraightOfUpper;
                this.WidthOfRight = clone.WidthOfRight;
                this.HeightOfRight = clone.HeightOfRight;
                this.CenterOfRight = clone.CenterOfRight;
                this.AngleOfRight = clone.AngleOfRight;
                this.RadiusOfRight = clone.RadiusOfRight;
                this.WidthOfLeft = clone.WidthOfLeft;
                this.HeightOfLeft = clone.HeightOfLeft;
                this.CenterOfLeft = clone.CenterOfLeft;
                this.AngleOfLeft = clone.AngleOfLeft;
                this.RadiusOfLeft = clone.RadiusOfLeft;
            }
        }

        // リーダから読み込む
        public override void Read(
            DictionaryReader reader,
            string key)
        {
            // Each value is read under key + name, the same names Write uses. A key renamed in
            // only one of the two methods would no longer round-trip.
            base.Read(reader, key);

            reader.ReadInt16(key + "PenColor", ref this.PenColor);
            reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
            reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
            reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);
            // When there is no CGColor entry (ReadUInt32 returns false), the colour is derived
            // from the pen colour. This depends on PenColor having been read earlier in this
            // method, which the order above ensures.
            if (reader.ReadUInt32(key + "CGColor", ref this.CGColor) == false)
            {
                int colorIndex = PenColor;
                if (Application.Colors.IsEnableIndex(colorIndex))
                {
                    colorIndex = PenColor;
                    // A valid PenColor index selects an entry in Application.Colors, and its ARGB
                    // value is stored as an unsigned 32-bit number.
                    this.CGColor = (uint)Application.Colors[colorIndex].Color.ToArgb();
                }
                else
                {
                    // An index that Application.Colors does not accept leaves CGColor at 0.
                    this.CGColor = 0;
                }
            }
            // ShapeOfLower is stored as five separate entries—Normal, Vector, CenterOfLower,
            // WidthOfLower and HeightOfLower—read straight into the rectangle's members by ref.
            // The Normal and Vector keys carry no Lower suffix.
            reader.ReadVector(key + "Normal", ref this.ShapeOfLower.Normal);
            reader.ReadVector(key + "Vector", ref this.ShapeOfLower.Vector);
            reader.ReadPoint(key + "CenterOfLower", ref this.ShapeOfLower.Center);
            reader.ReadDouble(key + "WidthOfLower", ref this.ShapeOfLower.Width);
            reader.ReadDouble(key + "HeightOfLower", ref this.ShapeOfLower.Height);
            reader.ReadEnum(key + "StraightType", ref this.StraightType);
            reader.ReadDouble(key + "WidthOfLowerRight", ref this.WidthOfLowerRight);
            reader.ReadDouble(key + "WidthOfLowerLeft", ref this.WidthOfLowerLeft);
            reader.ReadDouble(key + "WidthOfUpper", ref this.WidthOfUpper);
            reader.ReadDouble(key + "HeightOfUpper", ref this.HeightOfUpper);
            reader.ReadPoint(key + "CenterOfUpper", ref this.CenterOfUpper);
            reader.ReadDouble(key + "StraightOfUpper", ref this.StraightOfUpper);
            reader.ReadDouble(key + "WidthOfRight", ref this.WidthOfRight);
            reader.ReadDouble(key + "HeightOfRight", ref this.HeightOfRight);
            reader.ReadPoint(key + "CenterOfRight", ref this.CenterOfRight);
            reader.ReadDouble(key + "AngleOfRight", ref this.AngleOfRight);
            reader.ReadDouble(key + "RadiusOfRight", ref this.RadiusOfRight);
            reader.ReadDouble(key + "WidthOfLeft", ref this.WidthOfLeft);
            reader.ReadDouble(key + "HeightOfLeft", ref this.HeightOfLeft);
            reader.ReadPoint(key + "CenterOfLeft", ref this.CenterOfLeft);
            reader.ReadDouble(key + "AngleOfLeft", ref this.AngleOfLeft);
            reader.ReadDouble(key + "RadiusOfLeft", ref this.RadiusOfLeft);
        }

        // ライタに書く
        public override void Write(
            DictionaryWriter writer,
            string key)
        {
            // Write mirrors Read key for key, starting with the base class. Each value is staged
            // in a local before being written, without any conversion.
            base.Write(writer, key);

            short penColor = this.PenColor;
            writer.WriteInt16(key + "PenColor", penColor);
            short penWidth = this.PenWidth;
            writer.WriteInt16(key + "PenWidth", penWidth);
            short penPattern = this.PenPattern;
            writer.WriteInt16(key + "PenPattern", penPattern);
            short hatchStyle = this.HatchStyle;
            writer.WriteInt16(key + "HatchStyle", hatchStyle);
            float hatchPitch = this.HatchPitch;
            writer.WriteSingle(key + "HatchPitch", hatchPitch);
            short hatchWidth = this.HatchWidth;
            writer.WriteInt16(key + "HatchWidth", hatchWidth);
            uint cgColor = this.CGColor;
            writer.WriteUInt32(key + "CGColor", cgColor);
            // The lower rectangle is flattened into the same five keys Read expects; rectangle
            // members not listed here are not written.
            writer.WriteVector(key + "Normal", ShapeOfLower.Normal);
            writer.WriteVector(key + "Vector", ShapeOfLower.Vector);
            writer.WritePoint(key + "CenterOfLower", ShapeOfLower.Center);
            double widthOfLower = ShapeOfLower.Width;
            writer.WriteDouble(key + "WidthOfLower", widthOfLower);
            double heightOfLower = ShapeOfLower.Height;
            writer.WriteDouble(key + "HeightOfLower", heightOfLower);
            DuctPartsCreator.StraightTypeFlag straightType = this.StraightType;
            writer.WriteEnum(key + "StraightType", straightType);
            double widthOfLowerRight = this.WidthOfLowerRight;
            writer.WriteDouble(key + "WidthOfLowerRight", widthOfLowerRight);
            double widthOfLowerLeft = this.WidthOfLowerLeft;
            writer.WriteDouble(key + "WidthOfLowerLeft", widthOfLowerLeft);
            double widthOfUpper = this.WidthOfUpper;
            writer.WriteDouble(key + "WidthOfUpper", widthOfUpper);
            double heightOfUpper = this.HeightOfUpper;
            writer.WriteDouble(key + "HeightOfUpper", heightOfUpper);
            writer.WritePoint(key + "CenterOfUpper", this.CenterOfUpper);
            double straightOfUpper = this.StraightOfUpper;
            writer.WriteDouble(key + "StraightOfUpper", straightOfUpper);
            double widthOfRight = this.WidthOfRight;
            writer.WriteDouble(key + "WidthOfRight", widthOfRight);
            double heightOfRight = this.HeightOfRight;
            writer.WriteDouble(key + "HeightOfRight", heightOfRight);
            writer.WritePoint(key + "CenterOfRight", this.CenterOfRight);
            double angleOfRight = this.AngleOfRight;
            writer.WriteDouble(key + "AngleOfRight", angleOfRight);
            double radiusOfRight = this.RadiusOfRight;
            writer.WriteDouble(key + "RadiusOfRight", radiusOfRight);
            double widthOfLeft = this.WidthOfLeft;
            writer.WriteDouble(key + "WidthOfLeft", widthOfLeft);
            double heightOfLeft = this.HeightOfLeft;
            writer.WriteDouble(key + "HeightOfLeft", heightOfLeft);
            writer.WritePoint(key + "CenterOfLeft", this.CenterOfLeft);
            double angleOfLeft = this.AngleOfLeft;
            writer.WriteDouble(key + "AngleOfLeft", angleOfLeft);
            double radiusOfLeft = this.RadiusOfLeft;
            writer.WriteDouble(key + "RadiusOfLeft", radiusOfLeft);
        }

        // 指定した名前にパラメータを格納する。
        public override void GetParameter(
            string targetName,
            SettingsProvider parameter)
        {
            // GetParameter publishes the same values as Write under targetName + name.
            // SetParameter reads them back under identical names, so the two together move the
            // fields through a SettingsProvider.
            short penColor = this.PenColor;
            parameter.SetValue<short>(targetName + "PenColor", penColor);
            short penWidth = this.PenWidth;
            parameter.SetValue<short>(targetName + "PenWidth", penWidth);
            short penPattern = this.PenPattern;
            parameter.SetValue<short>(targetName + "PenPattern", penPattern);
            short hatchStyle = this.HatchStyle;
            parameter.SetValue<short>(targetName + "HatchStyle", hatchStyle);
            float hatchPitch = this.HatchPitch;
            parameter.SetValue<float>(targetName + "HatchPitch", hatchPitch);
            short hatchWidth = this.HatchWidth;
            parameter.SetValue<short>(targetName + "HatchWidth", hatchWidth);
            uint cgColor = this.CGColor;
            parameter.SetValue<uint>(targetName + "CGColor", cgColor);
            // Normal and Vector are stored with the Point type, matching how SetParameter reads
            // them back into ShapeOfLower.Normal and ShapeOfLower.Vector.
            parameter.SetValue<ValleLia.Math.Point>(targetName + "Normal", ShapeOfLower.Normal);
            parameter.SetValue<ValleLia.Math.Point>(targetName + "Vector", ShapeOfLower.Vector);
            parameter.SetValue<ValleLia.Math.Point>(targetName + "CenterOfLower", ShapeOfLower.Center);
            double widthOfLower = ShapeOfLower.Width;
            parameter.SetValue<double>(targetName + "WidthOfLower", widthOfLower);
            double heightOfLower = ShapeOfLower.Height;
            parameter.SetValue<double>(targetName + "HeightOfLower", heightOfLower);
            DuctPartsCreator.StraightTypeFlag straightType = this.StraightType;
            parameter.SetValue<DuctPartsCreator.StraightTypeFlag>(targetName + "StraightType", straightType);
            double widthOfLowerRight = this.WidthOfLowerRight;
            parameter.SetValue<double>(targetName + "WidthOfLowerRight", widthOfLowerRight);
            double widthOfLowerLeft = this.WidthOfLowerLeft;
            parameter.SetValue<double>(targetName + "WidthOfLowerLeft", widthOfLowerLeft);
            parameter.SetValue<ValleLia.Math.Point>(targetName + "CenterOfUpper", this.CenterOfUpper);
            double widthOfUpper = this.WidthOfUpper;
            parameter.SetValue<double>(targetName + "WidthOfUpper", widthOfUpper);
            double heightOfUpper = this.HeightOfUpper;
            parameter.SetValue<double>(targetName + "HeightOfUpper", heightOfUpper);
            double straightOfUpper = this.StraightOfUpper;
            parameter.SetValue<double>(targetName + "StraightOfUpper", straightOfUpper);
            parameter.SetValue<ValleLia.Math.Point>(targetName + "CenterOfRight", this.CenterOfRight);
            double widthOfRight = this.WidthOfRight;
            parameter.SetValue<double>(targetName + "WidthOfRight", widthOfRight);
            double heightOfRight = this.HeightOfRight;
            parameter.SetValue<double>(targetName + "HeightOfRight", heightOfRight);
            double angleOfRight = this.AngleOfRight;
            parameter.SetValue<double>(targetName + "AngleOfRight", angleOfRight);
            double radiusOfRight = this.RadiusOfRight;
            parameter.SetValue<double>(targetName + "RadiusOfRight", radiusOfRight);
            parameter.SetValue<ValleLia.Math.Point>(targetName + "CenterOfLeft", this.CenterOfLeft);
            double widthOfLeft = this.WidthOfLeft;
            parameter.SetValue<double>(targetName + "WidthOfLeft", widthOfLeft);
            double heightOfLeft = this.HeightOfLeft;
            parameter.SetValue<double>(targetName + "HeightOfLeft", heightOfLeft);
            double angleOfLeft = this.AngleOfLeft;
            parameter.SetValue<double>(targetName + "AngleOfLeft", angleOfLeft);
            double radiusOfLeft = this.RadiusOfLeft;
            parameter.SetValue<double>(targetName + "RadiusOfLeft", radiusOfLeft);
        }

        // 指定した名前からパラメータを取得する。
        public override void SetParameter(
            string targetName,
            SettingsProvider parameter)
        {
            // SetParameter assigns by ref into each field, including the members of ShapeOfLower,
            // and does no validation. The class keeps no mesh between calls, so the next
            // mesh-building call uses the new values.
            parameter.GetValue(targetName + "PenColor", ref this.PenColor);
            parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);
            parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);
            parameter.GetValue(targetName + "HatchStyle", ref this.HatchStyle);
            parameter.GetValue(targetName + "HatchPitch", ref this.HatchPitch);
            parameter.GetValue(targetName + "HatchWidth", ref this.HatchWidth);
            parameter.GetValue(targetName + "CGColor", ref this.CGColor);
            parameter.GetValue(targetName + "Normal", ref this.ShapeOfLower.Normal);
            parameter.GetValue(targetName + "Vector", ref this.ShapeOfLower.Vector);
            parameter.GetValue(targetName + "CenterOfLower", ref this.ShapeOfLower.Center);
            parameter.GetValue(targetName + "WidthOfLower", ref this.ShapeOfLower.Width);
            parameter.GetValue(targetName + "HeightOfLower", ref this.ShapeOfLower.Height);
            // The StraightTypeFlag read names its type argument explicitly; the other reads let it
            // be inferred from the field.
            parameter.GetValue<DuctPartsCreator.StraightTypeFlag>(targetName + "StraightType", ref this.StraightType);
            parameter.GetValue(targetName + "WidthOfLowerRight", ref this.WidthOfLowerRight);
            parameter.GetValue(targetName + "WidthOfLowerLeft", ref this.WidthOfLowerLeft);
            parameter.GetValue(targetName + "CenterOfUpper", ref this.CenterOfUpper);
            parameter.GetValue(targetName + "WidthOfUpper", ref this.WidthOfUpper);
            parameter.GetValue(targetName + "HeightOfUpper", ref this.HeightOfUpper);
            parameter.GetValue(targetName + "StraightOfUpper", ref this.StraightOfUpper);
            parameter.GetValue(targetName + "CenterOfRight", ref this.CenterOfRight);
            parameter.GetValue(targetName + "WidthOfRight", ref this.WidthOfRight);
            parameter.GetValue(targetName + "HeightOfRight", ref this.HeightOfRight);
            parameter.GetValue(targetName + "AngleOfRight", ref this.AngleOfRight);
            parameter.GetValue(targetName + "RadiusOfRight", ref this.RadiusOfRight);
            parameter.GetValue(targetName + "CenterOfLeft", ref this.CenterOfLeft);
            parameter.GetValue(targetName + "WidthOfLeft", ref this.WidthOfLeft);
            parameter.GetValue(targetName + "HeightOfLeft", ref this.HeightOfLeft);
            parameter.GetValue(targetName + "AngleOfLeft", ref this.AngleOfLeft);
            parameter.GetValue(targetName + "RadiusOfLeft", ref this.RadiusOfLeft);
        }

        // 図面エンティティに図面品物を登録する。
        //
        // 図を作るのに必要なものをここで作る。
        // 部品のメッシュを作ったり、ハッチングを作ったり
        public override void AddDrawItemsToDrawEntity(
            DrawEntity drawEntity, ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            // サーフェイスのスケールがゼロだったら
            if (drawingSurface != null && drawingSurface.TransformScale == 0)
            {
                // 図面エンティティに登録しない。
                return;
            }

            // 対象プリミティブ複製
            DuctSplitter clone = this.Clone() as DuctSplitter;
            // サーフェイスに状態を合わせる。
            if (drawingSurface != null)
            {
                // 移動＋回転
                ValleLia.Math.Matrix matrix = drawingSurface.TransformMatrix;
                // 回転
                clone.Rotate(matrix);
                // スケール
                clone.Scale(drawingSurface.TransformScale);
            }

            // ダクト下側
            ValleLia.Math.Rectangle shapeOfLower = clone.ShapeOfLower;

            // ダクトを直線にフラグ
            DuctPartsCreator.StraightTypeFlag straightType = clone.StraightType;

            // ダクト下側右幅
            double widthOfLowerRight = clone.WidthOfLowerRight;

            // ダクト下側左幅
            double widthOfLowerLeft = clone.WidthOfLowerLeft;

            // ダクト上側中心
            ValleLia.Math.Point centerOfUpper = clone.CenterOfUpper;

            // ダクト上側幅
            double widthOfUpper = clone.WidthOfUpper;
            // ダクト上側高さ
            double heightOfUpper = clone.HeightOfUpper;
            // ダクト上側の直線長
            double straightOfUpper = clone.StraightOfUpper;

            // ダクト右の中心
            ValleLia.Math.Point centerOfRight = clone.CenterOfRight;

            // ダクト右の幅
            double widthOfRight = clone.WidthOfRight;
            // ダクト右の高さ
            double heightOfRight = clone.HeightOfRight;
            // ダクト右の角度
            double angleOfRight = clone.AngleOfRight;
            // ダクト右断面の最小半径
            double radiusOfRight = clone.RadiusOfRight;

            // ダクト左の中心
            ValleLia.Math.Point centerOfLeft = clone.CenterOfLeft;

            // ダクト左の幅
            double widthOfLeft = clone.WidthOfLeft;
            // ダクト左の高さ
            double heightOfLeft = clone.HeightOfLeft;
            // ダクト左の角度
            double angleOfLeft = clone.AngleOfLeft;
            // ダクト左断面の最小半径
            double radiusOfLeft = clone.RadiusOfLeft;

            // メッシュを入れる変数
            ValleLia.Math.Mesh mesh = null;

            // 図面アイテム
            GdiItem showItem = null;
            // AddDrawItemsToDrawEntity returns early when the surface scale is 0. Otherwise it
            // works on a clone rotated by the surface matrix and scaled by its scale, and all
            // shape locals above come from that clone. Pen and hatch settings and the flags tested
            // below are read from this instance, and Rotate and Scale leave them unchanged on the
            // clone.
            GdiItem hiddenItem = null;

            // Both items stay null unless created, and later steps test them for null to decide
            // what to build.
            if (NoneShowPart == false)
            {
                // A visible-line item is made when hidden-line processing has not finished, or
                // this primitive opts out of it, or its show part is marked hidden. For example,
                // FinishedHiddenLine true with HL_NoneHiddenLine and HideShowPart both false makes
                // no visible item here.
                if (drawEntity.FinishedHiddenLine == false || HL_NoneHiddenLine || HideShowPart)
                {
                    // 表・陰線図面アイテムを作る。
                    showItem = new GdiItem();
                    // Hide copies HideShowPart, so in the third case above the item exists but is
                    // flagged hidden.
                    showItem.Hide = HideShowPart;
                    showItem.PenColor = PenColor;
                    showItem.PenWidth = PenWidth;
                    showItem.PenPattern = PenPattern;
                }
            }

            // The hidden-part item depends only on NoneHidePart, not on the hidden-line state, and
            // it is flagged Hide whenever it is made.
            if (NoneHidePart == false)
            {
                // 陰としてのアイテム
                hiddenItem = new GdiItem();
                hiddenItem.Hide = true;
                hiddenItem.PenColor = PenColor;
                hiddenItem.PenWidth = PenWidth;
                hiddenItem.PenPattern = PenPattern;
            }

            // The mesh is built at most once per call and shared by the lines, the hatch and the
            // paint below; each later block builds it only if no earlier block did. It uses
            // Calc.DefaultDivideSetting and the clone's transformed values.
            if (showItem != null || hiddenItem != null)
            {
                // メッシュを作る。
                if (mesh == null)
                {
                    mesh = CreateMeshSideFace(
                        Calc.DefaultDivideSetting,
                        shapeOfLower,
                        widthOfLowerRight,
                        widthOfLowerLeft,
                        centerOfUpper,
                        widthOfUpper,
                        heightOfUpper,
                        straightOfUpper,
                        straightType,
                        centerOfRight,
                        widthOfRight,
                        heightOfRight,
                        angleOfRight,
                        radiusOfRight,
                        centerOfLeft,
                        widthOfLeft,
                        heightOfLeft,
                        angleOfLeft,
                        radiusOfLeft);
                }

                List<PointFArray> showList = null;
                List<PointFArray> hideList = null;

                if (showItem != null)
                {
                    showList = new List<PointFArray>();
                }

                if (hiddenItem != null)
                {
                    hideList = new List<PointFArray>();
                }

                // Both lists go to GetDrawLine in one call; a list is null when its item was not
                // created.
                mesh.GetDrawLine(showList, hideList);

                if (showItem != null)
                {
                    ((IAddDrawItem)showItem).AddPolyline(showList);
                    // Each item is registered with the entity only after its polylines have been
                    // added.
                    drawEntity.AddGdiItem(showItem);
                }

                if (hiddenItem != null)
                {
                    ((IAddDrawItem)hiddenItem).AddPolyline(hideList);
                    drawEntity.AddGdiItem(hiddenItem);
                }
            }
            // A hatch needs a non-zero HatchStyle plus the same show conditions as the
            // visible-line item; the inner test repeats those conditions.
            if (NoneShowPart == false && HatchStyle != 0)
            {
                if (drawEntity.FinishedHiddenLine == false || HL_NoneHiddenLine || HideShowPart)
                {
                    // ハッチングで使用するスタイルを取得する。
                    float drawingHatchPenPitch = HatchPitch;
                    // The style is looked up by number together with HatchPitch; a null result
                    // skips the hatch without error.
                    ValleLia.Tools.HatchStyle hatchStyleItem = Application.HatchStyles.GetHatchStyle(HatchStyle, drawingHatchPenPitch);

                    // そのスタイルが有効か調べる。
                    if (hatchStyleItem != null)
                    {
                        GdiItem createHatchDrawItem;
                        createHatchDrawItem = new GdiItem();
                        createHatchDrawItem.Hide = HideShowPart;
                        createHatchDrawItem.PenColor = PenColor;
                        // The hatch pen width comes from GetDrawingHatchPenWidth on the looked-up
                        // style and HatchWidth, narrowed to short. The pattern is fixed at 1, and
                        // the colour follows PenColor.
                        createHatchDrawItem.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyleItem, HatchWidth);
                        createHatchDrawItem.PenPattern = 1;
                        // メッシュを作る。
                        if (mesh == null)
                        {
                            mesh = CreateMeshSideFace(
                                Calc.DefaultDivideSetting,
                                shapeOfLower,
                                widthOfLowerRight,
                                widthOfLowerLeft,
                                centerOfUpper,
                                widthOfUpper,
                                heightOfUpper,
                                straightOfUpper,
                                straightType,
                                centerOfRight,
                                widthOfRight,
                                heightOfRight,
                                angleOfRight,
                                radiusOfRight,
                                centerOfLeft,
                                widthOfLeft,
                                heightOfLeft,
                                angleOfLeft,
                                radiusOfLeft);
                        }
                        // The hatch is built from the same transformed mesh as the outline lines.
                        createHatchDrawItem.AddHatch(mesh, hatchStyleItem);
                        drawEntity.AddGdiItem(createHatchDrawItem);
                    }
                }
            }
            // Paint does not depend on NoneShowPart or HideShowPart; it needs only ShowPaint and
            // an entity without NonePaint. The fill colour is PenColor, not CGColor, and
            // AlphaPaint and AlwaysPaint pass straight through.
            if (ShowPaint && drawEntity.NonePaint == false)
            {
                // 塗りつぶす図面アイテムを作る。
                FillItem paintDrawItem = new FillItem();
                paintDrawItem.PenColor = PenColor;
                paintDrawItem.Alpha = AlphaPaint;
                paintDrawItem.Always = AlwaysPaint;

                // メッシュを作る。
                if (mesh == null)
                {
                    mesh = CreateMeshSideFace(
                        Calc.DefaultDivideSetting,
                        shapeOfLower,
                        widthOfLowerRight,
                        widthOfLowerLeft,
                        centerOfUpper,
                        widthOfUpper,
                        heightOfUpper,
                        straightOfUpper,
                        straightType,
                        centerOfRight,
                        widthOfRight,
                        heightOfRight,
                        angleOfRight,
                        radiusOfRight,
                        centerOfLeft,
                        widthOfLeft,
                        heightOfLeft,
                        angleOfLeft,
                        radiusOfLeft);
                }
                // The whole side-face mesh, elbows included, is handed to the fill item.
                paintDrawItem.AddMesh(mesh);
                drawEntity.AddFillItem(paintDrawItem);
            }
        }

        // 図面エンティティに隠線システム用の図面品物を登録する。
        //
        // 面図を作るのに必要なものをここで作る。
        // 部品のメッシュを作ったり、ハッチングを作ったり
        // サブアイテム全体、隠面全体を使って、隠線を作る。
        public override void AddHiddenItemsToHiddenEntity(
            HiddenEntity hiddenEntity, ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            // 対象プリミティブ複製
            DuctSplitter clone = this.Clone() as DuctSplitter;
            // サーフェイスに状態を合わせる。
            if (drawingSurface != null)
            {
                // 移動＋回転
                ValleLia.Math.Matrix matrix = drawingSurface.TransformMatrix;
                // 回転
                clone.Rotate(matrix);
                // スケール
                clone.Scale(drawingSurface.TransformScale);
            }

            // ダクト下側
            ValleLia.Math.Rectangle shapeOfLower = clone.ShapeOfLower;

            // ダクトを直線にフラグ
            DuctPartsCreator.StraightTypeFlag straightType = clone.StraightType;

            // ダクト下側右幅
            double widthOfLowerRight = clone.WidthOfLowerRight;

            // ダクト下側左幅
            double widthOfLowerLeft = clone.WidthOfLowerLeft;

            // ダクト上側中心
            ValleLia.Math.Point centerOfUpper = clone.CenterOfUpper;

            // ダクト上側幅
            double widthOfUpper = clone.WidthOfUpper;
            // ダクト上側高さ
            double heightOfUpper = clone.HeightOfUpper;
            // ダクト上側の直線長
            double straightOfUpper = clone.StraightOfUpper;

            // ダクト右の中心
            ValleLia.Math.Point centerOfRight = clone.CenterOfRight;

            // ダクト右の幅
            double widthOfRight = clone.WidthOfRight;
            // ダクト右の高さ
            double heightOfRight = clone.HeightOfRight;
            // ダクト右の角度
            double angleOfRight = clone.AngleOfRight;
            // ダクト右断面の最小半径
            double radiusOfRight = clone.RadiusOfRight;

            // ダクト左の中心
            ValleLia.Math.Point centerOfLeft = clone.CenterOfLeft;

            // ダクト左の幅
            double widthOfLeft = clone.WidthOfLeft;
            // ダクト左の高さ
            double heightOfLeft = clone.HeightOfLeft;
            // ダクト左の角度
            double angleOfLeft = clone.AngleOfLeft;
            // ダクト左断面の最小半径
            double radiusOfLeft = clone.RadiusOfLeft;

            // 陰線エンティティに登録する新しい陰線品物を作る
            HiddenEntityItem hiddenEntityItem = new HiddenEntityItem();
            // プリミティブ内で隠線有無フラグ、参照無視と普通の判断に使用
            hiddenEntityItem.HiddenLineInEntity = HL_NotHiddenInEntity ? false : true;
            // アイテム内で隠線有無フラグ、参照無視と普通の判断に使用
            hiddenEntityItem.HiddenLineInItem = true;
            // 隠線品物の保温保冷
            hiddenEntityItem.Insulation = InsulationMesh;
            // 隠線品物に交線色線種太さを登録
            hiddenEntityItem.CrossLinePenColor = PenColor;
            // Cross lines use this primitive's pen colour, width and pattern. Everything built in
            // this method goes into the single HiddenEntityItem, which is added to the entity at
            // the end.
            hiddenEntityItem.CrossLinePenWidth = PenWidth;
            hiddenEntityItem.CrossLinePenPattern = PenPattern;

            // 図のための図面アイテムを作る。
            if (NoneShowPart == false)
            {
                // Visible lines are prepared only when the show part is not hidden, the primitive
                // takes part in hidden-line processing, and the entity has not finished it. For
                // example, with FinishedHiddenLine false and both flags false, this path and
                // AddDrawItemsToDrawEntity both prepare lines; setting HL_NoneHiddenLine leaves
                // only the drawing path.
                if (HideShowPart == false && HL_NoneHiddenLine == false && hiddenEntity.FinishedHiddenLine == false)
                {
                    //図面アイテムを作る。
                    HiddenLine showItem = new HiddenLine();
                    showItem.PenColor = PenColor;
                    showItem.PenWidth = PenWidth;
                    showItem.PenPattern = PenPattern;

                    // メッシュを作って図面アイテムに入れる。
                    ValleLia.Math.Mesh mesh = null;
                    // This mesh is local to the block and reused by the hatch step below.
                    // CreateHideMesh later builds its own separate mesh.
                    if (mesh == null)
                    {
                        mesh = CreateMeshSideFace(
                            Calc.DefaultDivideSetting,
                            shapeOfLower,
                            widthOfLowerRight,
                            widthOfLowerLeft,
                            centerOfUpper,
                            widthOfUpper,
                            heightOfUpper,
                            straightOfUpper,
                            straightType,
                            centerOfRight,
                            widthOfRight,
                            heightOfRight,
                            angleOfRight,
                            radiusOfRight,
                            centerOfLeft,
                            widthOfLeft,
                            heightOfLeft,
                            angleOfLeft,
                            radiusOfLeft);
                    }

                    // hiddenList is never allocated here, so only the visible list is requested
                    // from GetDrawLine.
                    List<PointFArray> showList = null;
                    List<PointFArray> hiddenList = null;

                    if (showItem != null)
                    {
                        showList = new List<PointFArray>();
                    }

                    mesh.GetDrawLine(showList, hiddenList);

                    if (showItem != null)
                    {
                        ((IAddDrawItem)showItem).AddPolyline(showList);
                    }

                    // 図面アイテムに隠線品物に登録する。
                    hiddenEntityItem.HiddenLines.Add(showItem);

                    // ハッチングスタイルを調べる。
                    if (HatchStyle != 0)
                    {
                        // ハッチングで使用するスタイルを取得する。
                        float drawingHatchPenPitch = HatchPitch;
                        // The same style lookup as the drawing path: a null style skips hatching,
                        // and HatchStyle 0 never reaches this point.
                        ValleLia.Tools.HatchStyle hatchStyleItem = Application.HatchStyles.GetHatchStyle(HatchStyle, drawingHatchPenPitch);

                        // そのスタイルが有効か調べる。
                        if (hatchStyleItem != null)
                        {
                            // ハッチングの図面アイテムを作る。
                            HiddenLine createHatchDrawItem;
                            createHatchDrawItem = new HiddenLine();
                            createHatchDrawItem.PenColor = PenColor;
                            // The same hatch pen rules as the drawing path: width from
                            // GetDrawingHatchPenWidth and HatchWidth, pattern 1, colour PenColor.
                            createHatchDrawItem.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyleItem, HatchWidth);
                            createHatchDrawItem.PenPattern = 1;
                            // メッシュを作る。
                            if (mesh == null)
                            {
                                mesh = CreateMeshSideFace(
                                    Calc.DefaultDivideSetting,
                                    shapeOfLower,
                                    widthOfLowerRight,
                                    widthOfLowerLeft,
                                    centerOfUpper,
                                    widthOfUpper,
                                    heightOfUpper,
                                    straightOfUpper,
                                    straightType,
                                    centerOfRight,
                                    widthOfRight,
                                    heightOfRight,
                                    angleOfRight,
                                    radiusOfRight,
                                    centerOfLeft,
                                    widthOfLeft,
                                    heightOfLeft,
                                    angleOfLeft,
                                    radiusOfLeft);
                            }
                            // Hatch lines become a second HiddenLine in the same entity item,
                            // added after the outline.
                            createHatchDrawItem.AddHatch(mesh, hatchStyleItem);

                            // 図面アイテムに隠線品物に登録する。
                            hiddenEntityItem.HiddenLines.Add(createHatchDrawItem);
                        }
                    }
                }
            }

            // 陰面のためのメッシュを作る。
            ValleLia.Math.Mesh hideMesh = CreateHideMesh(drawingSurface, 0);
            // The hide mesh comes from CreateHideMesh with gap 0. That method clones and
            // transforms the primitive again rather than reusing the outline mesh. DeleteBackFace
            // and then PurgeVertex run on it before it is registered.
            hideMesh.DeleteBackFace();
            hideMesh.PurgeVertex();

            // One hideMesh object, which is a reference type, is added to up to four
            // lists—HideMeshes, CrossLineMeshes, HideMeshesInEntity and
            // CrossLineMeshesInEntity—each gated by its own flag. A change made to it through one
            // list is therefore seen through the others. It is built even when all four flags
            // exclude it.
            if (HL_NoneHideMesh == false)
            {
                // 隠面のメッシュを隠線品物に登録する。
                hiddenEntityItem.HideMeshes.Add(hideMesh);

                // A gap mesh is made only when both hide-mesh flags allow it and the entity's Gap
                // is positive. CreateHideMesh then enlarges the sections by that gap; for example,
                // Gap 1.5 grows the lower and upper rectangles by 3 in each size and the side
                // sections by 1.5.
                if (HL_NoneGapHideMesh == false)
                {
                    // サーフェイスに表現用隙間を登録
                    float gap = hiddenEntity.Gap;
                    // サーフェイスが隙間を使用するのだったら
                    if (gap > 0)
                    {
                        // 隙間付き陰面のためのメッシュを作る。
                        ValleLia.Math.Mesh gapHideMesh = CreateHideMesh(drawingSurface, gap);
                        // It gets the same back-face and vertex cleanup as the plain hide mesh,
                        // but is stored only in GapHideMeshes.
                        gapHideMesh.DeleteBackFace();
                        gapHideMesh.PurgeVertex();

                        // 隠面のメッシュを隠線品物に登録する。
                        hiddenEntityItem.GapHideMeshes.Add(gapHideMesh);
                    }
                }
            }

            // Cross-line registration does not depend on HL_NoneHideMesh, so the hide mesh can
            // land here even when it is kept out of HideMeshes.
            if (HL_NoneCrossLineMesh == false)
            {
                // 隠面のメッシュを隠線品物に登録する。
                hiddenEntityItem.CrossLineMeshes.Add(hideMesh);
            }

            // The in-entity hide list has its own flag, independent of the other three.
            if (HL_NoneHideMeshInEntity == false)
            {
                // 隠面のメッシュを隠線品物に登録する。
                hiddenEntityItem.HideMeshesInEntity.Add(hideMesh);
            }

            // The last of the four independent flags; hiddenEntityItem is added to the entity
            // whichever lists were filled.
            if (HL_NoneCrossLineMeshInEntity == false)
            {
                // 隠面のメッシュを隠線品物に登録する。
                hiddenEntityItem.CrossLineMeshesInEntity.Add(hideMesh);
            }

            // 陰線品物を陰線エンティティに登録する。
            hiddenEntity.Add(hiddenEntityItem);
        }

        // 陰影エンティティに陰影品物を登録する。
        //
        // 陰影を作るのに必要なものをここで作る。
        // 部品のメッシュを作って陰影品物に入れて、陰影エンティティに入れる。
        public override void AddShadingItemsToShadingEntity(
            ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            // 図のための陰影品物を作る
            if (NoneShowPart == false && HideShowPart == false)
            {
                // Shading runs only when the show part is neither suppressed nor hidden. It reads
                // the stored fields directly, with no clone or surface transform. Unlike the line
                // paths, it builds three separate meshes with the shading divide setting, and all
                // three feed the single showItem.
                ShadingItem showItem = new ShadingItem();
                showItem.Color = CGColor;
                // The shading colour is CGColor, whereas the line, hatch and paint paths use
                // PenColor.
                showItem.AlphaType = ShadingAlphaType;

                // 現在のメッシュで陰影品物に入れる。
                ValleLia.Math.DivideSetting divideSetting = Application.ShadingSettings.DivideSetting;
                // ダクト右折曲メッシュを作る
                ValleLia.Math.Mesh lowerRightMesh = new ValleLia.Math.Mesh();
                ValleLia.Math.Rectangle shapeOfLowerRight =
                    DuctPartsCreator.GetShapeOfLowerRight(ShapeOfLower, WidthOfLowerRight, true, WidthOfLowerLeft, WidthOfUpper, WidthOfRight, WidthOfLeft);
                ValleLia.Math.Rectangle shapeOfRight =
                    DuctPartsCreator.GetShapeOfRight(ShapeOfLower, CenterOfRight, WidthOfRight, HeightOfRight, AngleOfRight);
                // The same elbow-length rule as CreateMeshSideFace—the narrower width plus
                // RadiusOfRight—applied to the untransformed fields. The value is reused for the
                // main duct below.
                double lengthOfRight = System.Math.Min(shapeOfLowerRight.Width, shapeOfRight.Width) + RadiusOfRight;
                // Each elbow gets its own mesh and its own AddShadingItemsElbow call, which adds
                // to the shared showItem.
                DuctPartsCreator.AddMeshElbow(lowerRightMesh, divideSetting, shapeOfLowerRight, shapeOfRight, RadiusOfRight, lengthOfRight);
                // 陰影要素で右折曲メッシュを作って陰影品物に入れる。
                DuctPartsCreator.AddShadingItemsElbow(shadingEntity, createSettings, lowerRightMesh, showItem);

                // ダクト左折曲メッシュを作る
                ValleLia.Math.Mesh lowerLeftMesh = new ValleLia.Math.Mesh();
                ValleLia.Math.Rectangle shapeOfLowerLeft =
                    DuctPartsCreator.GetShapeOfLowerLeft(ShapeOfLower, true, WidthOfLowerRight, WidthOfLowerLeft, WidthOfUpper, WidthOfRight, WidthOfLeft);
                ValleLia.Math.Rectangle shapeOfLeft =
                    DuctPartsCreator.GetShapeOfLeft(ShapeOfLower, CenterOfLeft, WidthOfLeft, HeightOfLeft, AngleOfLeft);
                double lengthOfLeft = System.Math.Min(shapeOfLowerLeft.Width, shapeOfLeft.Width) + RadiusOfLeft;
                // The left elbow follows the same steps with the left-hand rectangles and
                // RadiusOfLeft.
                DuctPartsCreator.AddMeshElbow(lowerLeftMesh, divideSetting, shapeOfLowerLeft, shapeOfLeft, RadiusOfLeft, lengthOfLeft);
                // 陰影要素で左折曲メッシュを作って陰影品物に入れる。
                DuctPartsCreator.AddShadingItemsElbow(shadingEntity, createSettings, lowerLeftMesh, showItem);

                // ダクトのメッシュを作る
                ValleLia.Math.Mesh mesh = new ValleLia.Math.Mesh();
                // Here the segment counters matter: AddMeshMainDuct receives them by ref, and the
                // values it leaves are passed to AddShadingItemsMainDuct together with the mesh
                // from the same call.
                int segNothing = 0;
                int segNone = 0;
                int segNormal = 0;
                int segFine = 0;
                DuctPartsCreator.AddMeshMainDuct(
                    mesh,
                    divideSetting,
                    ShapeOfLower,
                    true,
                    WidthOfLowerRight,
                    0,
                    true,
                    WidthOfLowerLeft,
                    0,
                    CenterOfUpper,
                    WidthOfUpper,
                    HeightOfUpper,
                    StraightOfUpper,
                    StraightType,
                    CenterOfRight,
                    WidthOfRight,
                    HeightOfRight,
                    AngleOfRight,
                    RadiusOfRight,
                    lengthOfRight,
                    0,
                    CenterOfLeft,
                    WidthOfLeft,
                    HeightOfLeft,
                    AngleOfLeft,
                    RadiusOfLeft,
                    lengthOfLeft,
                    0,
                    ref segNothing,
                    ref segNone,
                    ref segNormal,
                    ref segFine);
                // Face normals of showItem are recalculated only after both elbows and the body
                // have been added, and only then is the item added to the entity.
                DuctPartsCreator.AddShadingItemsMainDuct(shadingEntity, createSettings,
                    mesh, segNothing, segNone, segNormal, segFine, showItem);

                // 面法線を再計算する。
                showItem.ReCalcNormal(true);

                // 陰影品物を陰影エンティティに入れる。
                shadingEntity.Add(showItem);
            }
        }

        // 線と円弧に分解する。
        public override PrimitiveList Explode2D(
            Explode2DSettings explode2DSettings,
            EnvelopeData envelopeData)
        {
            // 自身の範囲と判断する範囲を空間関係ない方で比較する。
            ValleLia.Math.Box boundingBox = GetBoundingBox();

            // 範囲の判定結果が該当する場合は分解せずに終了する。
            if (explode2DSettings.Range.Contains3D(boundingBox) == ValleLia.Math.Rectangle.ContainsRes.EXIST)
                return new PrimitiveList();

            // Explode2D first compares the bounding box with the settings' range and returns an
            // empty list when Contains3D reports EXIST. Otherwise it collects outline, hatch and
            // paint primitives and explodes each again into result. It uses the stored fields with
            // no clone or transform, and one lazily built mesh shared by all three parts.
            ValleLia.Math.Mesh mesh = null;

            // 結果のリストを生成する。
            PrimitiveList result = new PrimitiveList();

            // 表示する設定があり、隠線変換設定ではなく、Paintのみ変換でない場合アイテムを追加する。
            if (this.NoneShowPart == false && HideShowPart == false && !explode2DSettings.PaintOnly)
            {
                // 隠線処理が完了していないか、隠線処理なしだったら
                if (explode2DSettings.FinishedHiddenLine == false || HL_NoneHiddenLine)
                {
                    // 分解に使用するプリミティブを集める。
                    PrimitiveCreator createPrimitive = new PrimitiveCreator();
                    // 線種
                    createPrimitive.PenColor = this.PenColor;
                    // The outline primitives take this primitive's pen colour, width and pattern.
                    createPrimitive.PenWidth = this.PenWidth;
                    createPrimitive.PenPattern = this.PenPattern;

                    // This field snapshot mirrors CreateMesh; the locals exist only to feed
                    // CreateMeshSideFace.
                    double radiusOfLeft = RadiusOfLeft;
                    double angleOfLeft = AngleOfLeft;
                    double heightOfLeft = HeightOfLeft;
                    double widthOfLeft = WidthOfLeft;
                    ValleLia.Math.Point centerOfLeft = CenterOfLeft;
                    double radiusOfRight = RadiusOfRight;
                    double angleOfRight = AngleOfRight;
                    double heightOfRight = HeightOfRight;
                    double widthOfRight = WidthOfRight;
                    ValleLia.Math.Point centerOfRight = CenterOfRight;
                    DuctPartsCreator.StraightTypeFlag straightType = StraightType;
                    double straightOfUpper = StraightOfUpper;
                    double heightOfUpper = HeightOfUpper;
                    double widthOfUpper = WidthOfUpper;
                    ValleLia.Math.Point centerOfUpper = CenterOfUpper;
                    double widthOfLowerLeft = WidthOfLowerLeft;
                    double widthOfLowerRight = WidthOfLowerRight;
                    ValleLia.Math.Rectangle shapeOfLower = ShapeOfLower;

                    if (mesh == null)
                    {
                        mesh = CreateMeshSideFace(
                            Calc.DefaultDivideSetting,
                            shapeOfLower,
                            widthOfLowerRight,
                            widthOfLowerLeft,
                            centerOfUpper,
                            widthOfUpper,
                            heightOfUpper,
                            straightOfUpper,
                            straightType,
                            centerOfRight,
                            widthOfRight,
                            heightOfRight,
                            angleOfRight,
                            radiusOfRight,
                            centerOfLeft,
                            widthOfLeft,
                            heightOfLeft,
                            angleOfLeft,
                            radiusOfLeft);
                    }

                    List<PointFArray> showList = null;
                    List<PointFArray> hideList = null;

                    // createPrimitive was constructed just above, so showList is allocated here;
                    // hideList stays null, and only visible lines are requested.
                    if (createPrimitive != null)
                    {
                        showList = new List<PointFArray>();
                    }

                    mesh.GetDrawLine(showList, hideList);

                    if (createPrimitive != null)
                    {
                        ((IAddDrawItem)createPrimitive).AddPolyline(showList);
                    }

                    // 元プリミティブを分解する。
                    foreach (var item in createPrimitive.List)
                    {
                        // アイテム設定を受け継ぐ
                        item.HL_NoneHiddenLine = HL_NoneHiddenLine;
                        // Each collected primitive inherits HL_NoneHiddenLine and is exploded with
                        // the same settings and a null envelope, and whatever it returns is
                        // appended to result.
                        result.AddRange(item.Explode2D(explode2DSettings, null));
                    }

                    // ハッチングスタイルを調べる。
                    if (HatchStyle != 0)
                    {
                        // ハッチングで使用するスタイルを取得する。
                        float drawingHatchPenPitch = HatchPitch;
                        // Hatching follows the same style lookup as the drawing path; a null style
                        // adds nothing.
                        ValleLia.Tools.HatchStyle hatchStyleItem = Application.HatchStyles.GetHatchStyle(HatchStyle, drawingHatchPenPitch);

                        // そのスタイルが有効か調べる。
                        if (hatchStyleItem != null)
                        {
                            // 分解に使用するハッチングのプリミティブを集める。
                            PrimitiveCreator createHatchPrimitives = new PrimitiveCreator();
                            createHatchPrimitives.PenColor = this.PenColor;
                            // The same hatch pen rules as the drawing path: width from
                            // GetDrawingHatchPenWidth, pattern 1.
                            createHatchPrimitives.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyleItem, HatchWidth);
                            createHatchPrimitives.PenPattern = 1;
                            // メッシュを作る。
                            if (mesh == null)
                            {
                                // If no mesh exists yet, it is built from the fields directly,
                                // which gives the same mesh the snapshot locals would.
                                mesh = CreateMeshSideFace(
                                    Calc.DefaultDivideSetting,
                                    ShapeOfLower,
                                    WidthOfLowerRight,
                                    WidthOfLowerLeft,
                                    CenterOfUpper,
                                    WidthOfUpper,
                                    HeightOfUpper,
                                    StraightOfUpper,
                                    StraightType,
                                    CenterOfRight,
                                    WidthOfRight,
                                    HeightOfRight,
                                    AngleOfRight,
                                    RadiusOfRight,
                                    CenterOfLeft,
                                    WidthOfLeft,
                                    HeightOfLeft,
                                    AngleOfLeft,
                                    RadiusOfLeft);
                            }
                            createHatchPrimitives.AddHatch(mesh, hatchStyleItem);

                            // 元プリミティブを分解する。
                            foreach (var item in createHatchPrimitives.List)
                            {
                                // アイテム設定を受け継ぐ
                                item.HL_NoneHiddenLine = HL_NoneHiddenLine;
                                // Hatch primitives inherit HL_NoneHiddenLine like the outline ones
                                // before being exploded.
                                result.AddRange(item.Explode2D(explode2DSettings, null));
                            }
                        }
                    }
                }
            }

            // 表示する設定があり、透明面変換設定ではない場合アイテムを追加する。
            if (this.ShowPaint)
            {
                // ペイントしない設定か常時ペイントする設定の場合はペイント変換が有効になる判定
                if (explode2DSettings.NonePaint == false || AlwaysPaint)
                {
                    // ペイントのみ変換で常時ペイントの場合は無効になる判定
                    if (!explode2DSettings.PaintOnly || !AlwaysPaint)
                    {
                        // 分解に使用する塗りつぶしのプリミティブを集める。
                        PrimitiveCreator createPaintPrimitives = new PrimitiveCreator();
                        // Paint needs ShowPaint, then NonePaint false or AlwaysPaint, then not
                        // both PaintOnly and AlwaysPaint. PaintOnly true with AlwaysPaint true
                        // skips paint. PaintOnly true with AlwaysPaint false and NonePaint false
                        // keeps it. NonePaint true converts only paints marked AlwaysPaint, and
                        // then only when PaintOnly is false.
                        createPaintPrimitives.PenColor = this.PenColor;
                        createPaintPrimitives.AlphaPaint = this.AlphaPaint;
                        createPaintPrimitives.AlwaysPaint = this.AlwaysPaint;

                        // メッシュを作る。
                        if (mesh == null)
                        {
                            // Outline or hatch may already have built the mesh; paint builds it
                            // here only when it is the first user.
                            double radiusOfLeft = RadiusOfLeft;
                            double angleOfLeft = AngleOfLeft;
                            double heightOfLeft = HeightOfLeft;
                            double widthOfLeft = WidthOfLeft;
                            ValleLia.Math.Point centerOfLeft = CenterOfLeft;
                            double radiusOfRight = RadiusOfRight;
                            double angleOfRight = AngleOfRight;
                            double heightOfRight = HeightOfRight;
                            double widthOfRight = WidthOfRight;
                            ValleLia.Math.Point centerOfRight = CenterOfRight;
                            DuctPartsCreator.StraightTypeFlag straightType = StraightType;
                            double straightOfUpper = StraightOfUpper;
                            double heightOfUpper = HeightOfUpper;
                            double widthOfUpper = WidthOfUpper;
                            ValleLia.Math.Point centerOfUpper = CenterOfUpper;
                            double widthOfLowerLeft = WidthOfLowerLeft;
                            double widthOfLowerRight = WidthOfLowerRight;
                            ValleLia.Math.Rectangle shapeOfLower = ShapeOfLower;
                            mesh = CreateMeshSideFace(Calc.DefaultDivideSetting, shapeOfLower, widthOfLowerRight, widthOfLowerLeft, centerOfUpper, widthOfUpper, heightOfUpper, straightOfUpper, straightType,
                                centerOfRight, widthOfRight, heightOfRight, angleOfRight, radiusOfRight, centerOfLeft, widthOfLeft, heightOfLeft, angleOfLeft, radiusOfLeft);
                        }
                        if (mesh != null)
                        {
                            // The paint covers the same side-face mesh as the outline and hatch.
                            createPaintPrimitives.AddPaint(mesh);
                        }

                        // 元プリミティブを分解する。
                        foreach (var item in createPaintPrimitives.List)
                        {
                            // Paint primitives are exploded without copying HL_NoneHiddenLine,
                            // unlike the outline and hatch items.
                            result.AddRange(item.Explode2D(explode2DSettings, null));
                        }
                    }
                }
            }

            // An empty list here means none of the three parts was enabled; the range-test case
            // returned earlier.
            return result;
        }

        // 選択システム用の検索点を検索点リストに登録する。
        public override void AddSearchPoints(
            SearchPoints searchPoints, ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            // Registers corner points for picking, 20 in all: four corners of the middle lower
            // segment, the two outer corners of each lower side segment, and four corners each of
            // the upper, right and left rectangles. Every corner is a centre ± half width along
            // Vector ± half height along YVector. For example, centre (0,0,0), Vector along X,
            // YVector along Y, width 100 and height 40 give LT (-50, 20) and RB (50, -20). The
            // points use stored coordinates, and drawingSurface is passed along with each one.
            double widthOfLowerCenter = 0;
            // GetPointOfLowerCenter returns a point and writes a width into widthOfLowerCenter by
            // ref. That point and width, not ShapeOfLower.Center and ShapeOfLower.Width, place the
            // four corners below, while the height is ShapeOfLower.Height.
            ValleLia.Math.Point pointOfLowerCenter =
                DuctPartsCreator.GetPointOfLowerCenter(ShapeOfLower,
                    true, WidthOfLowerRight,
                    true, WidthOfLowerLeft,
                    WidthOfUpper, WidthOfRight, WidthOfLeft, ref widthOfLowerCenter);
            ValleLia.Math.Point vectorLowerWidthAxis = ShapeOfLower.Vector;
            ValleLia.Math.Point vectorLowerHeightAxis = ShapeOfLower.YVector;
            ValleLia.Math.Point positionLT =
                pointOfLowerCenter -
                vectorLowerWidthAxis * widthOfLowerCenter * 0.5 + vectorLowerHeightAxis * ShapeOfLower.Height * 0.5;
            ValleLia.Math.Point positionLB =
                pointOfLowerCenter -
                vectorLowerWidthAxis * widthOfLowerCenter * 0.5 - vectorLowerHeightAxis * ShapeOfLower.Height * 0.5;
            ValleLia.Math.Point positionRT =
                pointOfLowerCenter +
                vectorLowerWidthAxis * widthOfLowerCenter * 0.5 + vectorLowerHeightAxis * ShapeOfLower.Height * 0.5;
            ValleLia.Math.Point positionRB =
                pointOfLowerCenter +
                vectorLowerWidthAxis * widthOfLowerCenter * 0.5 - vectorLowerHeightAxis * ShapeOfLower.Height * 0.5;
            searchPoints.AddPrimitivePoint(positionLT, drawingSurface);
            searchPoints.AddPrimitivePoint(positionLB, drawingSurface);
            searchPoints.AddPrimitivePoint(positionRT, drawingSurface);
            searchPoints.AddPrimitivePoint(positionRB, drawingSurface);

            // For the lower-right segment only the corners at + half width are added, the
            // right-hand end.
            double widthOfLowerRight = 0;
            ValleLia.Math.Point pointOfLowerRight = DuctPartsCreator.GetPointOfLowerRight(ShapeOfLower,
                    WidthOfLowerRight, true, WidthOfLowerLeft, WidthOfUpper, WidthOfRight, WidthOfLeft, ref widthOfLowerRight);
            ValleLia.Math.Point vectorWidthAxisOfLowerRight = ShapeOfLower.Vector;
            ValleLia.Math.Point vectorHeightAxisOfLowerRight = ShapeOfLower.YVector;
            ValleLia.Math.Point positionRTOfLowerRight =
                pointOfLowerRight +
                vectorWidthAxisOfLowerRight * widthOfLowerRight * 0.5 + vectorHeightAxisOfLowerRight * ShapeOfLower.Height * 0.5;
            ValleLia.Math.Point positionRBOfLowerRight =
                pointOfLowerRight +
                vectorWidthAxisOfLowerRight * widthOfLowerRight * 0.5 - vectorHeightAxisOfLowerRight * ShapeOfLower.Height * 0.5;
            searchPoints.AddPrimitivePoint(positionRTOfLowerRight, drawingSurface);
            searchPoints.AddPrimitivePoint(positionRBOfLowerRight, drawingSurface);

            // For the lower-left segment only the corners at − half width are added, the left-hand
            // end.
            double widthOfLowerLeft = 0;
            ValleLia.Math.Point pointOfLowerLeft = DuctPartsCreator.GetPointOfLowerLeft(ShapeOfLower,
                    true, WidthOfLowerRight, WidthOfLowerLeft, WidthOfUpper, WidthOfRight, WidthOfLeft, ref widthOfLowerLeft);
            ValleLia.Math.Point vectorWidthAxisOfLowerLeft = ShapeOfLower.Vector;
            ValleLia.Math.Point vectorHeightAxisOfLowerLeft = ShapeOfLower.YVector;
            ValleLia.Math.Point positionLTOfLowerLeft =
                pointOfLowerLeft -
                vectorWidthAxisOfLowerLeft * widthOfLowerLeft * 0.5 + vectorHeightAxisOfLowerLeft * ShapeOfLower.Height * 0.5;
            ValleLia.Math.Point positionLBOfLowerLeft =
                pointOfLowerLeft -
                vectorWidthAxisOfLowerLeft * widthOfLowerLeft * 0.5 - vectorHeightAxisOfLowerLeft * ShapeOfLower.Height * 0.5;
            searchPoints.AddPrimitivePoint(positionLTOfLowerLeft, drawingSurface);
            searchPoints.AddPrimitivePoint(positionLBOfLowerLeft, drawingSurface);

            // For the upper, right and left rectangles, the corners are built around the stored
            // CenterOfUpper, CenterOfRight and CenterOfLeft, while the axes and sizes come from
            // the rectangle DuctPartsCreator returns.
            ValleLia.Math.Rectangle shapeOfUpper = DuctPartsCreator.GetShapeOfUpper(ShapeOfLower,
                CenterOfUpper, WidthOfUpper, HeightOfUpper);
            ValleLia.Math.Point vectorUpperWidthAxis = shapeOfUpper.Vector;
            ValleLia.Math.Point vectorUpperHeightAxis = shapeOfUpper.YVector;
            ValleLia.Math.Point positionLTOfUpper =
                CenterOfUpper -
                vectorUpperWidthAxis * shapeOfUpper.Width * 0.5 + vectorUpperHeightAxis * shapeOfUpper.Height * 0.5;
            ValleLia.Math.Point positionLBOfUpper =
                CenterOfUpper -
                vectorUpperWidthAxis * shapeOfUpper.Width * 0.5 - vectorUpperHeightAxis * shapeOfUpper.Height * 0.5;
            ValleLia.Math.Point positionRTOfUpper =
                CenterOfUpper +
                vectorUpperWidthAxis * shapeOfUpper.Width * 0.5 + vectorUpperHeightAxis * shapeOfUpper.Height * 0.5;
            ValleLia.Math.Point positionRBOfUpper =
                CenterOfUpper +
                vectorUpperWidthAxis * shapeOfUpper.Width * 0.5 - vectorUpperHeightAxis * shapeOfUpper.Height * 0.5;
            searchPoints.AddPrimitivePoint(positionLTOfUpper, drawingSurface);
            searchPoints.AddPrimitivePoint(positionLBOfUpper, drawingSurface);
            searchPoints.AddPrimitivePoint(positionRTOfUpper, drawingSurface);
            searchPoints.AddPrimitivePoint(positionRBOfUpper, drawingSurface);

            // The right rectangle includes AngleOfRight through GetShapeOfRight, so its Vector and
            // YVector may be tilted relative to the lower rectangle.
            ValleLia.Math.Rectangle shapeOfRight = DuctPartsCreator.GetShapeOfRight(ShapeOfLower,
                CenterOfRight, WidthOfRight, HeightOfRight, AngleOfRight);
            ValleLia.Math.Point vectorWidthAxisOfRight = shapeOfRight.Vector;
            ValleLia.Math.Point vectorHeightAxisOfRight = shapeOfRight.YVector;
            ValleLia.Math.Point positionLTOfRight =
                CenterOfRight -
                vectorWidthAxisOfRight * shapeOfRight.Width * 0.5 + vectorHeightAxisOfRight * shapeOfRight.Height * 0.5;
            ValleLia.Math.Point positionLBOfRight =
                CenterOfRight -
                vectorWidthAxisOfRight * shapeOfRight.Width * 0.5 - vectorHeightAxisOfRight * shapeOfRight.Height * 0.5;
            ValleLia.Math.Point positionRTOfRight =
                CenterOfRight +
                vectorWidthAxisOfRight * shapeOfRight.Width * 0.5 + vectorHeightAxisOfRight * shapeOfRight.Height * 0.5;
            ValleLia.Math.Point positionRBOfRight =
                CenterOfRight +
                vectorWidthAxisOfRight * shapeOfRight.Width * 0.5 - vectorHeightAxisOfRight * shapeOfRight.Height * 0.5;
            searchPoints.AddPrimitivePoint(positionLTOfRight, drawingSurface);
            searchPoints.AddPrimitivePoint(positionLBOfRight, drawingSurface);
            searchPoints.AddPrimitivePoint(positionRTOfRight, drawingSurface);
            searchPoints.AddPrimitivePoint(positionRBOfRight, drawingSurface);

            // The left rectangle is handled the same way with AngleOfLeft.
            ValleLia.Math.Rectangle shapeOfLeft = DuctPartsCreator.GetShapeOfLeft(ShapeOfLower,
                CenterOfLeft, WidthOfLeft, HeightOfLeft, AngleOfLeft);
            ValleLia.Math.Point vectorWidthAxisOfLeft = shapeOfLeft.Vector;
            ValleLia.Math.Point vectorHeightAxisOfLeft = shapeOfLeft.YVector;
            ValleLia.Math.Point positionLTOfLeft =
                CenterOfLeft -
                vectorWidthAxisOfLeft * shapeOfLeft.Width * 0.5 + vectorHeightAxisOfLeft * shapeOfLeft.Height * 0.5;
            ValleLia.Math.Point positionLBOfLeft =
                CenterOfLeft -
                vectorWidthAxisOfLeft * shapeOfLeft.Width * 0.5 - vectorHeightAxisOfLeft * shapeOfLeft.Height * 0.5;
            ValleLia.Math.Point positionRTOfLeft =
                CenterOfLeft +
                vectorWidthAxisOfLeft * shapeOfLeft.Width * 0.5 + vectorHeightAxisOfLeft * shapeOfLeft.Height * 0.5;
            ValleLia.Math.Point positionRBOfLeft =
                CenterOfLeft +
                vectorWidthAxisOfLeft * shapeOfLeft.Width * 0.5 - vectorHeightAxisOfLeft * shapeOfLeft.Height * 0.5;
            searchPoints.AddPrimitivePoint(positionLTOfLeft, drawingSurface);
            searchPoints.AddPrimitivePoint(positionLBOfLeft, drawingSurface);
            searchPoints.AddPrimitivePoint(positionRTOfLeft, drawingSurface);
            searchPoints.AddPrimitivePoint(positionRBOfLeft, drawingSurface);
        }

        // プリミティブを含む最小の矩形を求める。
        public override ValleLia.Math.Box GetBoundingBox()
        {
            // 各部の矩形を作る
            ValleLia.Math.Rectangle shapeOfUpper =
                DuctPartsCreator.GetShapeOfUpper(ShapeOfLower, CenterOfUpper, WidthOfUpper, HeightOfUpper);
            // GetBoundingBox builds the lower, upper, left and right rectangles and puts their
            // four corners each, 16 points, into one array. The box is aligned with ShapeOfLower's
            // axes, not the world axes, and only these corners are sampled, not the elbow curves.
            ValleLia.Math.Rectangle shapeOfLeft =
                DuctPartsCreator.GetShapeOfLeft(ShapeOfLower, CenterOfLeft, WidthOfLeft, HeightOfLeft, AngleOfLeft);
            ValleLia.Math.Rectangle shapeOfRight =
                DuctPartsCreator.GetShapeOfRight(ShapeOfLower, CenterOfRight, WidthOfRight, HeightOfRight, AngleOfRight);

            // 入れ物
            ValleLia.Math.PointArray verticeOfAll = new ValleLia.Math.PointArray();
            // 各矩形の点を取り出して入れ物に入れる。
            for (int segIJ = 0; segIJ < 4; ++segIJ)
            {
                verticeOfAll.Add(ShapeOfLower.get_Edge(segIJ));
                verticeOfAll.Add(shapeOfUpper.get_Edge(segIJ));
                verticeOfAll.Add(shapeOfLeft.get_Edge(segIJ));
                verticeOfAll.Add(shapeOfRight.get_Edge(segIJ));
            }

            // 全部の中から
            //
            // 幅方向の両端
            // 高さ方向の両端
            // 法線方向の両端
            //
            // を探す。
            ValleLia.Math.Point vertexX_L = verticeOfAll[0];
            // Every extreme starts at the first vertex; the loop above has already put 16 points
            // in the array.
            ValleLia.Math.Point vertexX_H = verticeOfAll[0];

            ValleLia.Math.Point vertexY_L = verticeOfAll[0];
            ValleLia.Math.Point vertexY_H = verticeOfAll[0];

            ValleLia.Math.Point vertexZ_L = verticeOfAll[0];
            ValleLia.Math.Point vertexZ_H = verticeOfAll[0];

            foreach (ValleLia.Math.Point vertex in verticeOfAll)
            {
                // 幅方向の端に達しているか判断する
                if (((vertex - vertexX_H).ComponentsOfVector(ShapeOfLower.Vector)) >= 0)
                {
                    // A vertex replaces the current extreme when its offset, projected on the
                    // axis, is zero or positive, so among ties the later vertex wins and the sizes
                    // are unaffected. For example, X components 0, 40 and -10 along Vector leave
                    // vertexX_H at 40 and vertexX_L at -10.
                    vertexX_H = vertex;
                }
                if (((vertex - vertexX_L).ComponentsOfVector(-ShapeOfLower.Vector)) >= 0)
                {
                    vertexX_L = vertex;
                }
                // 高さ方向の端に達しているか判断する
                if (((vertex - vertexY_H).ComponentsOfVector(ShapeOfLower.YVector)) >= 0)
                {
                    vertexY_H = vertex;
                }
                if (((vertex - vertexY_L).ComponentsOfVector(-ShapeOfLower.YVector)) >= 0)
                {
                    vertexY_L = vertex;
                }

                // 法線方向の端に達しているか判断する
                if (((vertex - vertexZ_H).ComponentsOfVector(ShapeOfLower.Normal)) >= 0)
                {
                    vertexZ_H = vertex;
                }
                if (((vertex - vertexZ_L).ComponentsOfVector(-ShapeOfLower.Normal)) >= 0)
                {
                    vertexZ_L = vertex;
                }
            }

            // 矩形の包摂範囲を作成する。
            ValleLia.Math.Box result = default(ValleLia.Math.Box);
            // The box takes Vector and Normal from the lower rectangle, so it shares that
            // rectangle's orientation.
            result.Vector = ShapeOfLower.Vector;
            result.Normal = ShapeOfLower.Normal;
            // Each size is the projected distance between the two extremes on that axis; X
            // components 40 and -10 give a Width of 50.
            result.Width = (vertexX_H - vertexX_L).ComponentsOfVector(ShapeOfLower.Vector);
            result.Height = (vertexY_H - vertexY_L).ComponentsOfVector(ShapeOfLower.YVector);
            result.Depth = (vertexZ_H - vertexZ_L).ComponentsOfVector(ShapeOfLower.Normal);
            // Z軸中心
            ValleLia.Math.Point centerZ = ShapeOfLower.Normal * vertexZ_L.ComponentsOfVector(ShapeOfLower.Normal);

            // 中心点を補正する。
            ValleLia.Math.Point YCenter = ShapeOfLower.YVector *
                ((vertexY_H + vertexY_L) * 0.5).ComponentsOfVector(ShapeOfLower.YVector);

            // The centre combines the midpoints of the X and Y extremes with the low Z extreme's
            // component along Normal, each projected back onto its axis. For example, X extremes
            // 40 and -10 put the X component at 15, and Z extremes 5 and 30 along Normal put the Z
            // component at 5.
            ValleLia.Math.Point XCenter = ShapeOfLower.Vector *
                ((vertexX_H + vertexX_L) * 0.5).ComponentsOfVector(ShapeOfLower.Vector) + YCenter + centerZ;

            result.Center = XCenter;


            return result;
        }

        // プリミティブを移動する。
        public override void Move(
            ValleLia.Math.Point vector)
        {
            // Move shifts the lower rectangle and the three stored centres by the same vector.
            // Widths, heights, radii and angles are not positions and are left alone.
            ShapeOfLower += vector;
            CenterOfUpper += vector;
            CenterOfRight += vector;
            CenterOfLeft += vector;
        }

        // プリミティブを回転する。
        public override void Rotate(
            ValleLia.Math.Matrix mat)
        {
            // Rotate applies the matrix to the lower rectangle and the three centres only;
            // AngleOfRight and AngleOfLeft are not changed. The drawing and hidden-line paths use
            // this to orient their clones to the surface.
            ShapeOfLower *= mat;
            CenterOfUpper *= mat;
            CenterOfRight *= mat;
            CenterOfLeft *= mat;
        }

        // プリミティブを拡大・縮小する。
        public override void Scale(double scale)
        {
            // Scale multiplies every length—both lower side widths, the upper straight length and
            // the radii—and multiplies the centres and rectangle as positions. Angles are
            // untouched. For example, scale 2 turns radius 50 into 100 and WidthOfUpper 300 into
            // 600.
            ShapeOfLower *= scale;

            WidthOfLowerRight *= scale;
            WidthOfLowerLeft *= scale;

            CenterOfUpper *= scale;

            WidthOfUpper *= scale;

            HeightOfUpper *= scale;

            StraightOfUpper *= scale;

            CenterOfRight *= scale;

            WidthOfRight *= scale;

            HeightOfRight *= scale;

            RadiusOfRight *= scale;

            CenterOfLeft *= scale;

            WidthOfLeft *= scale;

            HeightOfLeft *= scale;

            RadiusOfLeft *= scale;
        }

        // プリミティブを面に対して対象位置に移動する。
        public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
        {
            // Reverse mirrors the rectangle and the three centres on the chosen axes; lengths,
            // radii and both angles are not changed here. Each bool parameter is marshalled as one
            // byte.
            ShapeOfLower.Reverse(x, y, z);

            CenterOfUpper.Reverse(x, y, z);

            CenterOfRight.Reverse(x, y, z);

            CenterOfLeft.Reverse(x, y, z);
        }

        // 点の関数としてのパラメータを取得する。
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
            // 不要
        }

        // 軸情報の関数としてのパラメータを取得する。
        public override void GetParametricAxisParameter(ValleLia.Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
        {
            // 不要
        }

        // プリミティブの線分図色番号を取得する。
        public override short GetPenColor()
        {
            // These getters and the setters below read and write the pen, hatch and colour fields
            // directly, with no range checks. SetHatchStyle(0) turns hatching off in the drawing,
            // hidden-line and explode paths.
            return PenColor;
        }

        // プリミティブの線分図線太さを取得する。
        public override short GetPenWidth()
        {
            return PenWidth;
        }

        // プリミティブの線分図種を取得する。
        public override short GetPenPattern()
        {
            return PenPattern;
        }

        // プリミティブのハッチング図種を取得する。
        public override short GetHatchStyle()
        {
            return HatchStyle;
        }

        // プリミティブのハッチングピッチを取得する。
        public override float GetHatchPitch()
        {
            return HatchPitch;
        }

        // プリミティブのハッチングの線太さを取得する。
        public override short GetHatchWidth()
        {
            return HatchWidth;
        }

        // プリミティブのCG色を取得する。

        public override uint GetCGColor()
        {
            return CGColor;
        }

        // プリミティブに線分図色番号を設定する。
        public override void SetPenColor(short penColor)
        {
            // No mesh is rebuilt when a setter runs; the next drawing, hidden-line or explode call
            // reads the new value.
            this.PenColor = penColor;
        }

        // プリミティブに線分図線太さを設定する。
        public override void SetPenWidth(short penWidth)
        {
            this.PenWidth = penWidth;
        }

        // プリミティブに線分図種を設定する。
        public override void SetPenPattern(short penPattern)
        {
            this.PenPattern = penPattern;
        }

        // プリミティブにハッチング図種を設定する。
        public override void SetHatchStyle(short hatchStyle)
        {
            this.HatchStyle = hatchStyle;
        }

        // プリミティブにハッチングピッチを設定する。
        public override void SetHatchPitch(float hatchPitch)
        {
            this.HatchPitch = hatchPitch;
        }

        // プリミティブにハッチングの線太さを設定する。
        public override void SetHatchWidth(short hatchWidth)
        {
            this.HatchWidth = hatchWidth;
        }

        // プリミティブにCG色を設定する。
        public override void SetCGColor(uint cgColor)
        {
            this.CGColor = cgColor;
        }

        // プリミティブの基準点を取得する。
        public override ValleLia.Math.Point GetBasePoint()
        {
            // The base point is the lower rectangle's centre, the same point that Move, Rotate and
            // Reverse transform.
            return this.ShapeOfLower.Center;
        }

        // プリミティブが誤差の範囲で同一かの判定を行う
        public override bool IsNear(Primitive primitive, double epsilon)
        {
            // IsNear compares only geometry and StraightType, returning false at the first
            // difference; pen, hatch and colour fields take no part. Numbers go through
            // Calc.IsNearValue with epsilon, and the lower rectangle through its own IsNear with
            // epsilon. The three centres go through Point.IsNear, called without epsilon.
            DuctSplitter targetPrimitive = primitive as DuctSplitter;

            if (targetPrimitive == null)
            {
                // A null argument or a primitive of another type is never near.
                return false;
            }

            // ダクト下側
            if (this.ShapeOfLower.IsNear(targetPrimitive.ShapeOfLower, epsilon) == false)
                return false;

            // ダクトを直線にフラグ
            if (this.StraightType != targetPrimitive.StraightType)
                return false;

            // ダクト下側右幅
            if (Calc.IsNearValue(WidthOfLowerRight, targetPrimitive.WidthOfLowerRight, epsilon) == false)
                return false;

            // ダクト下側左幅
            if (Calc.IsNearValue(WidthOfLowerLeft, targetPrimitive.WidthOfLowerLeft, epsilon) == false)
                return false;

            // ダクト上側中心
            if (CenterOfUpper.IsNear(targetPrimitive.CenterOfUpper) == false)
                return false;

            // ダクト上側幅
            if (Calc.IsNearValue(WidthOfUpper, targetPrimitive.WidthOfUpper, epsilon) == false)
                return false;

            // ダクト上側高さ
            if (Calc.IsNearValue(HeightOfUpper, targetPrimitive.HeightOfUpper, epsilon) == false)
                return false;

            // ダクト上側の直線長
            if (Calc.IsNearValue(StraightOfUpper, targetPrimitive.StraightOfUpper, epsilon) == false)
                return false;

            // ダクト右の中心
            if (CenterOfRight.IsNear(targetPrimitive.CenterOfRight) == false)
                return false;

            // ダクト右の幅
            if (Calc.IsNearValue(WidthOfRight, targetPrimitive.WidthOfRight, epsilon) == false)
                return false;

            // ダクト右の高さ
            if (Calc.IsNearValue(HeightOfRight, targetPrimitive.HeightOfRight, epsilon) == false)
                return false;

            // ダクト右の角度
            if (Calc.IsNearValue(AngleOfRight, targetPrimitive.AngleOfRight, epsilon) == false)
                return false;

            // ダクト右断面の最小半径
            if (Calc.IsNearValue(RadiusOfRight, targetPrimitive.RadiusOfRight, epsilon) == false)
                return false;

            // ダクト左の中心
            if (CenterOfLeft.IsNear(targetPrimitive.CenterOfLeft) == false)
                return false;

            // ダクト左の幅
            if (Calc.IsNearValue(WidthOfLeft, targetPrimitive.WidthOfLeft, epsilon) == false)
                return false;

            // ダクト左の高さ
            if (Calc.IsNearValue(HeightOfLeft, targetPrimitive.HeightOfLeft, epsilon) == false)
                return false;

            // ダクト左の角度
            if (Calc.IsNearValue(AngleOfLeft, targetPrimitive.AngleOfLeft, epsilon) == false)
                return false;

            // ダクト左断面の最小半径
            if (Calc.IsNearValue(RadiusOfLeft, targetPrimitive.RadiusOfLeft, epsilon) == false)
                return false;

            // Reached only when every compared member matched within its tolerance.
            return true;
        }
    }
}
