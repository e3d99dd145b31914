/*
 * Models a vertical duct fitting in which a main duct leaves a lower rectangle and one side branch
 * turns off to the right or the left. It turns the fitting's fields into meshes for line drawing,
 * hatching, paint, hidden-line removal, shading and 2D explosion. CreateMeshSideFace is the shared
 * geometry builder: it gets end rectangles from DuctPartsCreator and adds two elbows, branch first
 * and main second, into one mesh. The drawing, hidden-line, 2D and public mesh paths call it,
 * either on the stored fields or on a clone rotated and scaled by the drawing surface; the shading
 * path repeats the same steps itself. Read/Write and Get/SetParameter move the same fields under
 * matching key names.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ValleLia.Primitives {
	/// <summary>
	/// 立形ダクト側面合流部材を表します。
	/// </summary>
	[Serializable]
	public class DuctSeparaterVertical : Primitive {
		/// <summary>
		/// 色＝ペン色。
		/// </summary>
		public short PenColor;
		/// <summary>
		/// 線幅＝ペン幅。
		/// </summary>
		public short PenWidth;
		/// <summary>
		/// 線種＝ペンパターン。
		/// </summary>
		public short PenPattern;
		/// <summary>
		/// ハッチスタイル。
		/// </summary>
		public short HatchStyle;
		/// <summary>
		/// ハッチピッチ。
		/// </summary>
		public float HatchPitch;
		/// <summary>
		/// ハッチ幅。
		/// </summary>
		public short HatchWidth;
		/// <summary>
		/// シェーディングで使用する色＝色
		/// </summary>
		public uint CGColor;
		/// <summary>
		/// メイン矩形の形状。
		/// </summary>
		public Math.Rectangle ShapeOfLower = new Math.Rectangle();
		/// <summary>
		/// メイン矩形左右ブランチの幅。
		/// </summary>
		public double WidthOfLowerBranch = 0;
		/// <summary>
		/// 右ブランチかどうか。
		/// </summary>
		public bool RightBranch;
		/// <summary>
		/// 主ダクト中心点。
		/// </summary>
		public Math.Point CenterOfUpper = new Math.Point();
		/// <summary>
		/// 主ダクト幅＝直径。
		/// </summary>
		public double WidthOfUpper = 0;
		/// <summary>
		/// 主ダクト高さ。
		/// </summary>
		public double HeightOfUpper = 0;
		/// <summary>
		/// 主ダクト角度。
		/// </summary>
		public double AngleOfUpper = 0;
		/// <summary>
		/// 主ダクト左右の内側の曲がりの半径。
		/// </summary>
		public double RadiusInsideOfUpper = 0;
		/// <summary>
		/// 主ダクト左右の外側の曲がりの半径。
		/// </summary>
		public double RadiusOutsideOfUpper = 0;
		/// <summary>
		/// 合流ダクト中心点。
		/// </summary>
		public Math.Point CenterOfBranch = new Math.Point();
		/// <summary>
		/// 合流ダクト幅＝直径。
		/// </summary>
		public double WidthOfBranch = 0;
		/// <summary>
		/// 合流ダクト高さ。
		/// </summary>
		public double HeightOfBranch = 0;
		/// <summary>
		/// 合流ダクト角度。
		/// </summary>
		public double AngleOfBranch = 0;
		/// <summary>
		/// 合流ダクト左右の内側の曲がりの半径。
		/// </summary>
		public double RadiusInsideOfBranch = 0;
		/// <summary>
		/// 合流ダクト左右の外側の曲がりの半径。
		/// </summary>
		public double RadiusOutsideOfBranch = 0;

		/// <summary>
		/// 2次元フラグを取得します。
		/// </summary>
		/// <value>
		/// 2次元フラグ。
		/// </value>
		public override bool Is2D {
			// No field switches this, so the fitting is always reported as three-dimensional.
			get {
				return false;
			}
		}

		/// <summary>
		/// メッシュを生成します。
		/// </summary>
		/// <returns>メッシュ。</returns>
		private Math.Mesh CreateHideMesh(IDrawingSurface drawingSurface,double gap)
		{
			// The gap inflation and the surface transform are applied to a clone, so this instance
			// keeps its model coordinates and sizes whatever gap is passed.
			DuctSeparaterVertical target = this.Clone() as DuctSeparaterVertical;
			if (drawingSurface != null)
			{
				Matrix transformMatrix = drawingSurface.TransformMatrix;
				target.Rotate(transformMatrix);
				target.Scale(drawingSurface.TransformScale);
			}
			// Every outline grows by gap on each side. The lower rectangle is shifted back by gap
			// along its normal and grows by twice gap in width and height, so with gap 2 a 100 by
			// 50 rectangle becomes 104 by 54. The upper and branch ends grow the same way.
			target.ShapeOfLower.Center -= (target.ShapeOfLower.Normal * gap);
			double gap2 = gap * 2.0;
			target.ShapeOfLower.Height += gap2;
			target.ShapeOfLower.Width += gap2;
			target.HeightOfUpper += gap2;
			target.WidthOfUpper += gap2;
			target.HeightOfBranch += gap2;
			target.WidthOfBranch += gap2;
			// Inside radii shrink and outside radii grow by gap, so each bend band widens by twice
			// gap like the duct. For example, inside 5 and outside 15 with gap 2 become 3 and 17.
			target.RadiusInsideOfUpper -= gap;
			target.RadiusOutsideOfUpper += gap;
			target.RadiusInsideOfBranch -= gap;
			target.RadiusOutsideOfBranch += gap;
			// The check reads the original radius on this instance. If that radius was positive
			// but shrinking took the copy to zero or below, a small positive radius of 0.01 is
			// kept; for example 1.5 with gap 2 gives -0.5, which is replaced. A radius that
			// started at zero or below keeps its shrunken value.
			if ((RadiusInsideOfUpper > 0) && (target.RadiusInsideOfUpper <= 0))
				target.RadiusInsideOfUpper = 0.01;

			if ((RadiusInsideOfBranch > 0) && (target.RadiusInsideOfBranch <= 0))
				target.RadiusInsideOfBranch = 0.01;

			// The hide mesh always uses the default divide setting, not the caller's or the
			// shading one. With gap 0 it matches the side face built from the same transformed
			// fields.
			return DuctSeparaterVertical.CreateMeshSideFace(Calc.DefaultDivideSetting, target.ShapeOfLower, target.RightBranch, target.WidthOfLowerBranch, target.CenterOfUpper, target.WidthOfUpper, target.HeightOfUpper, target.AngleOfUpper, target.RadiusInsideOfUpper, target.RadiusOutsideOfUpper, target.CenterOfBranch, target.WidthOfBranch, target.HeightOfBranch, target.AngleOfBranch, target.RadiusInsideOfBranch, target.RadiusOutsideOfBranch);
		}

		private void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Rectangle shapeOfLower, [MarshalAs(UnmanagedType.U1)] bool rightBranch, double widthOfLowerBranch, Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double angleOfUpper, double radiusInsideOfUpper, double radiusOutsideOfUpper, Math.Point centerOfBranch, double widthOfBranch, double heightOfBranch, double angleOfBranch, double radiusInsideOfBranch, double radiusOutsideOfBranch, ref Math.Mesh sideFaceMesh)
		{
			// The mesh is passed by ref, so a caller that already holds one has it reused
			// unchanged, and a mesh built here is handed back for later use.
			if (sideFaceMesh==null)
				sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting, shapeOfLower, rightBranch, widthOfLowerBranch, centerOfUpper, widthOfUpper, heightOfUpper, angleOfUpper, radiusInsideOfUpper, radiusOutsideOfUpper, centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch, radiusInsideOfBranch, radiusOutsideOfBranch);

			List<PointFArray> showLineList = null;
			List<PointFArray> hideLineList = null;
			// A line list exists only for an item that was supplied, so GetDrawLine fills only
			// what is asked for.
			if (showItem != null) {
				showLineList = new List<PointFArray>();
			}

			if (hideItem != null) {
				hideLineList = new List<PointFArray>();
			}

			sideFaceMesh.GetDrawLine(showLineList, hideLineList);
			if (showItem != null) {
				showItem.AddPolyline(showLineList);
			}

		}
		/// <summary>
		/// メッシュを生成します。
		/// </summary>
		/// <param name="divideSetting">曲面の分割を指定する設定情報。</param>
		/// <returns>メッシュ。</returns>
		public override Math.Mesh CreateMesh(DivideSetting divideSetting) {
			// Uses the caller's divide setting and the untransformed fields, so the result is in
			// model coordinates.
			return DuctSeparaterVertical.CreateMeshSideFace(divideSetting, ShapeOfLower, RightBranch, WidthOfLowerBranch, CenterOfUpper, WidthOfUpper, HeightOfUpper, AngleOfUpper, RadiusInsideOfUpper, RadiusOutsideOfUpper, CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch, RadiusInsideOfBranch, RadiusOutsideOfBranch);
		}
		/// <summary>
		/// 合流ダクト側面のメッシュを生成します。
		/// </summary>
		/// <param name="divideSetting">曲面の分割を指定する設定情報。</param>
		/// <param name="shapeOfLower">メイン矩形の形状。</param>
		/// <param name="rightBranch">右ブランチかどうか。</param>
		/// <param name="widthOfLowerBranch">メイン矩形左右ブランチの幅。</param>
		/// <param name="centerOfUpper">主ダクト中心点。</param>
		/// <param name="widthOfUpper">主ダクト幅。</param>
		/// <param name="heightOfUpper">主ダクト高さ。</param>
		/// <param name="angleOfUpper">主ダクト角度。</param>
		/// <param name="radiusInsideOfUpper">主ダクト左右の内側の曲がりの半径。</param>
		/// <param name="radiusOutsideOfUpper">主ダクト左右の外側の曲がりの半径。</param>
		/// <param name="centerOfBranch">合流ダクト中心点。</param>
		/// <param name="widthOfBranch">合流ダクト幅。</param>
		/// <param name="heightOfBranch">合流ダクト高さ。</param>
		/// <param name="angleOfBranch">合流ダクト角度。</param>
		/// <param name="radiusInsideOfBranch">合流ダクト左右の内側の曲がりの半径。</param>
		/// <param name="radiusOutsideOfBranch">合流ダクト左右の外側の曲がりの半径。</param>
		/// <returns>メッシュ。</returns>
		private static Math.Mesh CreateMesh(DivideSetting divideSetting, Math.Rectangle shapeOfLower, [MarshalAs(UnmanagedType.U1)] bool rightBranch, double widthOfLowerBranch, Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double angleOfUpper, double radiusInsideOfUpper, double radiusOutsideOfUpper, Math.Point centerOfBranch, double widthOfBranch, double heightOfBranch, double angleOfBranch, double radiusInsideOfBranch, double radiusOutsideOfBranch) {
			// Only forwards its arguments, so it gives the same mesh as CreateMeshSideFace for the
			// same inputs.
			return DuctSeparaterVertical.CreateMeshSideFace(divideSetting, shapeOfLower, rightBranch, widthOfLowerBranch, centerOfUpper, widthOfUpper, heightOfUpper, angleOfUpper, radiusInsideOfUpper, radiusOutsideOfUpper, centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch, radiusInsideOfBranch, radiusOutsideOfBranch);
		}
		/// <summary>
		/// 合流ダクト側面のメッシュを生成します。
		/// </summary>
		/// <param name="divideSetting">曲面の分割を指定する設定情報。</param>
		/// <param name="shapeOfLower">メイン矩形の形状。</param>
		/// <param name="rightBranch">右ブランチかどうか。</param>
		/// <param name="widthOfLowerBranch">メイン矩形左右ブランチの幅。</param>
		/// <param name="centerOfUpper">主ダクト中心点。</param>
		/// <param name="widthOfUpper">主ダクト幅。</param>
		/// <param name="heightOfUpper">主ダクト高さ。</param>
		/// <param name="angleOfUpper">主ダクト角度。</param>
		/// <param name="radiusInsideOfUpper">主ダクト左右の内側の曲がりの半径。</param>
		/// <param name="radiusOutsideOfUpper">主ダクト左右の外側の曲がりの半径。</param>
		/// <param name="centerOfBranch">合流ダクト中心点。</param>
		/// <param name="widthOfBranch">合流ダクト幅。</param>
		/// <param name="heightOfBranch">合流ダクト高さ。</param>
		/// <param name="angleOfBranch">合流ダクト角度。</param>
		/// <param name="radiusInsideOfBranch">合流ダクト左右の内側の曲がりの半径。</param>
		/// <param name="radiusOutsideOfBranch">合流ダクト左右の外側の曲がりの半径。</param>
		/// <returns>メッシュ。</returns>
		private static Math.Mesh CreateMeshSideFace(DivideSetting divideSetting, Math.Rectangle shapeOfLower, [MarshalAs(UnmanagedType.U1)] bool rightBranch, double widthOfLowerBranch, Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double angleOfUpper, double radiusInsideOfUpper, double radiusOutsideOfUpper, Math.Point centerOfBranch, double widthOfBranch, double heightOfBranch, double angleOfBranch, double radiusInsideOfBranch, double radiusOutsideOfBranch) {
			// Both elbows go into this one mesh, so callers get a single side face for lines,
			// hatch and paint.
			Math.Mesh mesh = new Math.Mesh();
			// The branch elbow joins the lower rectangle's outer segment on the branch side to the
			// branch end rectangle, using the branch's inside and outside bend radii.
			if (rightBranch) {
				// The branch width goes in the right-hand slot with the left-hand slot zero, and
				// the left case mirrors this order. AddSearchPoints passes the same argument
				// patterns to the matching GetPointOf methods, so the two must change together or
				// snap points will no longer sit on the meshed outline.
				Math.Rectangle shapeOfLowerRight = DuctPartsCreator.GetShapeOfLowerRight(shapeOfLower, widthOfLowerBranch, false, 0, widthOfUpper, widthOfBranch, 0);
				Math.Rectangle shapeOfRight = DuctPartsCreator.GetShapeOfRight(shapeOfLower, centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch);
				DuctPartsCreator.AddMeshElbow(mesh, divideSetting, shapeOfLowerRight, shapeOfRight, radiusInsideOfBranch, radiusOutsideOfBranch);
			} else {
				Math.Rectangle shapeOfLowerLeft = DuctPartsCreator.GetShapeOfLowerLeft(shapeOfLower, false, 0, widthOfLowerBranch, widthOfUpper, 0, widthOfBranch);
				Math.Rectangle shapeOfLeft = DuctPartsCreator.GetShapeOfLeft(shapeOfLower, centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch);
				DuctPartsCreator.AddMeshElbow(mesh, divideSetting, shapeOfLowerLeft, shapeOfLeft, radiusInsideOfBranch, radiusOutsideOfBranch);
			}
			// The lower rectangle's Y vector decides whether the main duct's end rectangle is
			// built on the top or the bottom side.
			Math.Point yVector = shapeOfLower.YVector;
			Math.Rectangle shapeOfUpper;
			// A positive valvavan product puts the upper end on the +Y side of the lower rectangle, so
			// it is built as a top face; otherwise it is built as a bottom face. An upper centre
			// lying exactly on the lower centre line (valvavan product 0) counts as bottom.
			if (Math.Point.Valvavan(centerOfUpper - shapeOfLower.Center, yVector) > 0) {
				shapeOfUpper = DuctPartsCreator.GetShapeOfTop(shapeOfLower, centerOfUpper, widthOfUpper, heightOfUpper, angleOfUpper);
			} else {
				shapeOfUpper = DuctPartsCreator.GetShapeOfBottom(shapeOfLower, centerOfUpper, widthOfUpper, heightOfUpper, angleOfUpper);
			}
			// The main elbow joins the centre segment of the lower rectangle, which is what is
			// left after the branch-side width is set aside, to the upper end rectangle using the
			// main duct's radii. The flag and width pairs swap places between the right and left
			// cases.
			if (rightBranch) {
				Math.Rectangle shapeOfLowerCenter = DuctPartsCreator.GetShapeOfLowerCenter(shapeOfLower, true, widthOfLowerBranch, false, 0, widthOfUpper, widthOfBranch, 0);
				DuctPartsCreator.AddMeshElbow(mesh, divideSetting, shapeOfLowerCenter, shapeOfUpper, radiusInsideOfUpper, radiusOutsideOfUpper);
			} else {
				Math.Rectangle shapeOfLowerCenter = DuctPartsCreator.GetShapeOfLowerCenter(shapeOfLower, false, 0, true, widthOfLowerBranch, widthOfUpper, 0, widthOfBranch);
				DuctPartsCreator.AddMeshElbow(mesh, divideSetting, shapeOfLowerCenter, shapeOfUpper, radiusInsideOfUpper, radiusOutsideOfUpper);
			}
			// The mesh holds the branch elbow's faces followed by the main elbow's.
			return mesh;
		}
		/// <summary>
		/// 新しいインスタンスを同じ属性で作成します。
		/// </summary>
		/// <returns>プリミティブ情報。</returns>
		public override Primitive Clone() {
			// Clone relies on Copy for every field. Copy lists all twenty-two fields declared in
			// this class, so a field added later must also be added there, or clones, and every
			// drawing path that works on a clone, will see its default value.
			DuctSeparaterVertical target = new DuctSeparaterVertical();
			target.Copy(this);
			return target;
		}
		/// <summary>
		/// ソース情報をコピーして、属性や変数を複製します。
		/// </summary>
		/// <param name="sourcePrimitive">コピー元の情報。</param>
		public override void Copy(Primitive sourcePrimitive) {
			// The shared Primitive state is copied first. A source of another type stops after
			// that and leaves this class's own fields as they were.
			base.Copy(sourcePrimitive);
			DuctSeparaterVertical source = sourcePrimitive as DuctSeparaterVertical;
			if (source == null)
				return;

			this.PenColor = source.PenColor;
			this.PenWidth = source.PenWidth;
			this.PenPattern = source.PenPattern;
			this.HatchStyle = source.HatchStyle;
			this.HatchPitch = source.HatchPitch;
			this.HatchWidth = source.HatchWidth;
			this.CGColor = source.CGColor;
			this.ShapeOfLower = source.ShapeOfLower;
			this.RightBranch = source.RightBranch;
			this.WidthOfLowerBranch = source.WidthOfLowerBranch;
			this.WidthOfUpper = source.WidthOfUpper;
			this.HeightOfUpper = source.HeightOfUpper;
			this.CenterOfUpper = source.CenterOfUpper;
			this.AngleOfUpper = source.AngleOfUpper;
			this.RadiusInsideOfUpper = source.RadiusInsideOfUpper;
			this.RadiusOutsideOfUpper = source.RadiusOutsideOfUpper;
			this.WidthOfBranch = source.WidthOfBranch;
			this.HeightOfBranch = source.HeightOfBranch;
			this.CenterOfBranch = source.CenterOfBranch;
			this.AngleOfBranch = source.AngleOfBranch;
			this.RadiusInsideOfBranch = source.RadiusInsideOfBranch;
			this.RadiusOutsideOfBranch = source.RadiusOutsideOfBranch;
		}
		/// <summary>
		/// メモリーから属性を読み込みます。
		/// </summary>
		/// <param name="reader">情報読み込み元のディクショナリリーダ。</param>
		/// <param name="key">読み込むデータのキー。</param>
		public override void Read(DictionaryReader reader, string key) {
			// Each key is the given prefix plus a field name, so several primitives can share one
			// dictionary under different prefixes.
			base.Read(reader, key);
            reader.ReadInt16(key + "PenColor", ref PenColor);
            reader.ReadInt16(key + "PenWidth", ref PenWidth);
            reader.ReadInt16(key + "PenPattern", ref PenPattern);
            reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref HatchWidth);
            // The return value tells whether a CGColor entry was read. When it was not, the colour
            // comes from the palette entry for PenColor as ARGB, or 0 if that index is not
            // enabled; for example, an enabled pen colour index gives that palette colour's ARGB
            // value.
            if (!reader.ReadUInt32(key + "CGColor", ref CGColor))
            {
                if (Application.Colors.IsEnableIndex((int)PenColor))
                    CGColor = (uint)Application.Colors[PenColor].Color.ToArgb();
                else
                    CGColor = 0;
            }
            // The lower rectangle has no single key. It is stored as Normal, Vector,
            // CenterOfLower, WidthOfLower and HeightOfLower and read back into its members in
            // place. Write, GetParameter and SetParameter use the same five names.
            reader.ReadVector(key + "Normal", ref ShapeOfLower.Normal);
            reader.ReadVector(key + "Vector", ref ShapeOfLower.Vector);
            reader.ReadPoint(key + "CenterOfLower", ref ShapeOfLower.Center);
            reader.ReadDouble(key + "WidthOfLower", ref ShapeOfLower.Width);
            reader.ReadDouble(key + "HeightOfLower", ref ShapeOfLower.Height);
            reader.ReadBoolean(key + "RightBranch", ref RightBranch);
            reader.ReadDouble(key + "WidthOfLowerBranch", ref WidthOfLowerBranch);
            reader.ReadDouble(key + "WidthOfUpper", ref WidthOfUpper);
            reader.ReadDouble(key + "HeightOfUpper", ref HeightOfUpper);
            reader.ReadPoint(key + "CenterOfUpper", ref CenterOfUpper);
            reader.ReadDouble(key + "AngleOfUpper", ref AngleOfUpper);
            reader.ReadDouble(key + "RadiusInsideOfUpper", ref RadiusInsideOfUpper);
            reader.ReadDouble(key + "RadiusOutsideOfUpper", ref RadiusOutsideOfUpper);
            reader.ReadDouble(key + "WidthOfBranch", ref WidthOfBranch);
            reader.ReadDouble(key + "HeightOfBranch", ref HeightOfBranch);
            reader.ReadPoint(key + "CenterOfBranch", ref CenterOfBranch);
            reader.ReadDouble(key + "AngleOfBranch", ref AngleOfBranch);
            reader.ReadDouble(key + "RadiusInsideOfBranch", ref RadiusInsideOfBranch);
            reader.ReadDouble(key + "RadiusOutsideOfBranch", ref RadiusOutsideOfBranch);
        }
		/// <summary>
		/// メモリーに属性を書き込みます。
		/// </summary>
		/// <param name="writer">情報書き込み先のディクショナリライタ。</param>
		/// <param name="key">書き込むデータのキー。</param>
		public override void Write(DictionaryWriter writer, string key) {
			// Writes every key that Read looks up, under the same names. CGColor is always
			// written, so reading this data back never needs the pen-colour fallback.
			base.Write(writer, key);
			writer.WriteInt16(key + "PenColor", this.PenColor);
			writer.WriteInt16(key + "PenWidth", this.PenWidth);
			writer.WriteInt16(key + "PenPattern", this.PenPattern);
			writer.WriteInt16(key + "HatchStyle", this.HatchStyle);
			writer.WriteSingle(key + "HatchPitch", this.HatchPitch);
			writer.WriteInt16(key + "HatchWidth", this.HatchWidth);
			writer.WriteUInt32(key + "CGColor", this.CGColor);
			writer.WriteVector(key + "Normal", ShapeOfLower.Normal);
			writer.WriteVector(key + "Vector", ShapeOfLower.Vector);
			writer.WritePoint(key + "CenterOfLower", ShapeOfLower.Center);
			writer.WriteDouble(key + "WidthOfLower", ShapeOfLower.Width);
			writer.WriteDouble(key + "HeightOfLower", ShapeOfLower.Height);
			writer.WriteBoolean(key + "RightBranch", RightBranch);
			writer.WriteDouble(key + "WidthOfLowerBranch", WidthOfLowerBranch);
			writer.WriteDouble(key + "WidthOfUpper", WidthOfUpper);
			writer.WriteDouble(key + "HeightOfUpper", HeightOfUpper);
			writer.WritePoint(key + "CenterOfUpper", CenterOfUpper);
			writer.WriteDouble(key + "AngleOfUpper", AngleOfUpper);
			writer.WriteDouble(key + "RadiusInsideOfUpper", RadiusInsideOfUpper);
			writer.WriteDouble(key + "RadiusOutsideOfUpper", RadiusOutsideOfUpper);
			writer.WriteDouble(key + "WidthOfBranch", WidthOfBranch);
			writer.WriteDouble(key + "HeightOfBranch", HeightOfBranch);
			writer.WritePoint(key + "CenterOfBranch", CenterOfBranch);
			writer.WriteDouble(key + "AngleOfBranch", AngleOfBranch);
			writer.WriteDouble(key + "RadiusInsideOfBranch", RadiusInsideOfBranch);
			writer.WriteDouble(key + "RadiusOutsideOfBranch", RadiusOutsideOfBranch);
		}
		/// <summary>
		/// プリミティブに直接設定されているパラメータをデータフォーマットで取得します。
		/// </summary>
		/// <param name="targetName">値の設定先の名前。</param>
		/// <param name="parameter">値の設定先。</param>
		public override void GetParameter(string targetName, SettingsProvider parameter) {
			// Exposes the same names that Write uses, with the lower rectangle flattened into the
			// same five entries, so SetParameter can put back exactly what this method hands out.
			parameter.SetValue<short>(targetName + "PenColor", this.PenColor);
			parameter.SetValue<short>(targetName + "PenWidth", this.PenWidth);
			parameter.SetValue<short>(targetName + "PenPattern", this.PenPattern);
			parameter.SetValue<short>(targetName + "HatchStyle", this.HatchStyle);
			parameter.SetValue<float>(targetName + "HatchPitch", this.HatchPitch);
			parameter.SetValue<short>(targetName + "HatchWidth", this.HatchWidth);
			parameter.SetValue<uint>(targetName + "CGColor", this.CGColor);
			parameter.SetValue<Math.Point>(targetName + "Normal", ShapeOfLower.Normal);
			parameter.SetValue<Math.Point>(targetName + "Vector", ShapeOfLower.Vector);
			parameter.SetValue<Math.Point>(targetName + "CenterOfLower", ShapeOfLower.Center);
			parameter.SetValue<double>(targetName + "WidthOfLower", ShapeOfLower.Width);
			parameter.SetValue<double>(targetName + "HeightOfLower", ShapeOfLower.Height);
			parameter.SetValue<bool>(targetName + "RightBranch", RightBranch);
			parameter.SetValue<double>(targetName + "WidthOfLowerBranch", WidthOfLowerBranch);
			parameter.SetValue<Math.Point>(targetName + "CenterOfUpper", CenterOfUpper);
			parameter.SetValue<double>(targetName + "WidthOfUpper", WidthOfUpper);
			parameter.SetValue<double>(targetName + "HeightOfUpper", HeightOfUpper);
			parameter.SetValue<double>(targetName + "AngleOfUpper", AngleOfUpper);
			parameter.SetValue<double>(targetName + "RadiusInsideOfUpper", RadiusInsideOfUpper);
			parameter.SetValue<double>(targetName + "RadiusOutsideOfUpper", RadiusOutsideOfUpper);
			parameter.SetValue<Math.Point>(targetName + "CenterOfBranch", CenterOfBranch);
			parameter.SetValue<double>(targetName + "WidthOfBranch", WidthOfBranch);
			parameter.SetValue<double>(targetName + "HeightOfBranch", HeightOfBranch);
			parameter.SetValue<double>(targetName + "AngleOfBranch", AngleOfBranch);
			parameter.SetValue<double>(targetName + "RadiusInsideOfBranch", RadiusInsideOfBranch);
			parameter.SetValue<double>(targetName + "RadiusOutsideOfBranch", RadiusOutsideOfBranch);
		}
		/// <summary>
		/// データフォーマットで値をプリミティブに設定します。
		/// </summary>
		/// <param name="targetName">値の取得先の名前。</param>
		/// <param name="parameter">値の取得先。</param>
		public override void SetParameter(string targetName, SettingsProvider parameter) {
			// Each value is read into the field or rectangle member in place through ref, using
			// the names GetParameter writes.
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
			parameter.GetValue(targetName + "RightBranch", ref this.RightBranch);
			parameter.GetValue(targetName + "WidthOfLowerBranch", ref WidthOfLowerBranch);
			parameter.GetValue(targetName + "CenterOfUpper", ref CenterOfUpper);
			parameter.GetValue(targetName + "WidthOfUpper", ref WidthOfUpper);
			parameter.GetValue(targetName + "HeightOfUpper", ref HeightOfUpper);
			parameter.GetValue(targetName + "AngleOfUpper", ref AngleOfUpper);
			parameter.GetValue(targetName + "RadiusInsideOfUpper", ref RadiusInsideOfUpper);
			parameter.GetValue(targetName + "RadiusOutsideOfUpper", ref RadiusOutsideOfUpper);
			parameter.GetValue(targetName + "CenterOfBranch", ref CenterOfBranch);
			parameter.GetValue(targetName + "WidthOfBranch", ref WidthOfBranch);
			parameter.GetValue(targetName + "HeightOfBranch", ref HeightOfBranch);
			parameter.GetValue(targetName + "AngleOfBranch", ref AngleOfBranch);
			parameter.GetValue(targetName + "RadiusInsideOfBranch", ref RadiusInsideOfBranch);
			parameter.GetValue(targetName + "RadiusOutsideOfBranch", ref RadiusOutsideOfBranch);
		}

		/// <summary>
		/// ドローエンティティにドローアイテム（アイテムは変形前のソース- 変形は指定可能な描画サーフェスの設定に応じて実施）を追加します。
		/// </summary>
		/// <param name="drawEntity">使用するドローエンティティ。</param>
		/// <param name="drawingSurface">プリミティブの描画で使用する、座標変換方法の情報を保持した描画サーフェス。nullは使用しないこと...</param>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface) {
			// A zero scale would collapse the geometry, so nothing is drawn.
			if (drawingSurface != null && drawingSurface.TransformScale == 0)
			{
				// A zero transform scale would collapse every length to nothing, so the method
				// adds no items at all, not even paint.
				return;
			}
			// All drawing geometry comes from a clone that is rotated and then scaled by the
			// surface. With a null surface the clone is used untransformed.
			DuctSeparaterVertical target = Clone() as DuctSeparaterVertical;
			if (drawingSurface != null) {
				Matrix transformMatrix = drawingSurface.TransformMatrix;
				target.Rotate(transformMatrix);
				target.Scale(drawingSurface.TransformScale);
			}

			// The locals come from the transformed clone, never from this, so every mesh built
			// below is in surface coordinates. Pen, hatch and paint settings are still read from
			// this instance.
			Math.Rectangle shapeOfLower = target.ShapeOfLower;
			Boolean rightBranch = target.RightBranch;
			double widthOfLowerBranch = target.WidthOfLowerBranch;
			Math.Point centerOfUpper = target.CenterOfUpper;
			double widthOfUpper = target.WidthOfUpper;
			double heightOfUpper = target.HeightOfUpper;
			double angleOfUpper = target.AngleOfUpper;
			double radiusInsideOfUpper = target.RadiusInsideOfUpper;
			double radiusOutsideOfUpper = target.RadiusOutsideOfUpper;
			Math.Point centerOfBranch = target.CenterOfBranch;
			double widthOfBranch = target.WidthOfBranch;
			double heightOfBranch = target.HeightOfBranch;
			double angleOfBranch = target.AngleOfBranch;
			double radiusInsideOfBranch = target.RadiusInsideOfBranch;
			double radiusOutsideOfBranch = target.RadiusOutsideOfBranch;

			// The side mesh is built at most once, on first need by the line, hatch or paint
			// block, and then shared by all three.
			Math.Mesh sideFaceMesh = null;

			GdiItem showItem = null;
			GdiItem hideItem = null;
			//ドロアイテム生成
			if (!NoneShowPart) {
				// A visible item is made when the entity's hidden-line pass has not finished, when
				// the primitive opts out of hidden lines, or when its shown part is drawn hidden.
				// For example, a finished pass with both flags false gives no visible item.
				if ((!drawEntity.FinishedHiddenLine) || (HL_NoneHiddenLine) || (HideShowPart)) {
					showItem = new GdiItem();
					showItem.Hide = HideShowPart;
					showItem.PenColor = PenColor;
					showItem.PenWidth = PenWidth;
					showItem.PenPattern = PenPattern;
				}
			}
			// A hidden-style item is made whenever the hide part is not switched off, independent
			// of the hidden-line state.
			if (!NoneHidePart) {
				hideItem = new GdiItem();
				hideItem.Hide = true;
				hideItem.PenColor = PenColor;
				hideItem.PenWidth = PenWidth;
				hideItem.PenPattern = PenPattern;
			}
			// The mesh and its lines are built only if at least one line item exists.
			if ((showItem != null) || (hideItem != null)) {
				//側面を作成
				if (sideFaceMesh == null) {
					sideFaceMesh = DuctSeparaterVertical.CreateMeshSideFace(Calc.DefaultDivideSetting, shapeOfLower, rightBranch, widthOfLowerBranch, centerOfUpper, widthOfUpper, heightOfUpper, angleOfUpper, radiusInsideOfUpper, radiusOutsideOfUpper, centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch, radiusInsideOfBranch, radiusOutsideOfBranch);
				}
				List<PointFArray> showLineList = null;
				List<PointFArray> hideLineList = null;
				if (showItem != null) {
					showLineList = new List<PointFArray>();
				}
				if (hideItem != null) {
					hideLineList = new List<PointFArray>();
				}
				//メッシュの線分を求める
				sideFaceMesh.GetDrawLine(showLineList, hideLineList);
				if (showItem != null) {
					showItem.AddPolyline(showLineList);
					drawEntity.AddGdiItem(showItem);
				}
				if (hideItem != null) {
					hideItem.AddPolyline(hideLineList);
					drawEntity.AddGdiItem(hideItem);
				}
			}
			//ハッチングアイテム生成
			if (!NoneShowPart && (HatchStyle != 0)) {
				if ((!drawEntity.FinishedHiddenLine) || (HL_NoneHiddenLine) || (HideShowPart)) {
					float pitch = HatchPitch;
					short hatchStyle = HatchStyle;
					HatchStyle res = Application.HatchStyles.GetHatchStyle(hatchStyle, pitch);

					if (res != null) {
						GdiItem hatchItem = new GdiItem();
						hatchItem.Hide = HideShowPart;
						hatchItem.PenColor = PenColor;
						// The hatch pen width is derived from the looked-up style and HatchWidth,
						// and the pattern is fixed at 1 rather than taken from PenPattern.
						hatchItem.PenWidth = (short)(Primitive.GetDrawingHatchPenWidth(res, HatchWidth));
						hatchItem.PenPattern = 1;
						if (sideFaceMesh == null) {
							sideFaceMesh = DuctSeparaterVertical.CreateMeshSideFace(Calc.DefaultDivideSetting, shapeOfLower, rightBranch, widthOfLowerBranch, centerOfUpper, widthOfUpper, heightOfUpper, angleOfUpper, radiusInsideOfUpper, radiusOutsideOfUpper, centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch, radiusInsideOfBranch, radiusOutsideOfBranch);
						}
						hatchItem.AddHatch(sideFaceMesh, res);
						drawEntity.AddGdiItem(hatchItem);
					}
				}
			}
			//ペイントアイテム生成
			if (ShowPaint && (!drawEntity.NonePaint)) {
				FillItem paintItem = new FillItem();
				paintItem.PenColor = PenColor;
				paintItem.Alpha = AlphaPaint;
				paintItem.Always = AlwaysPaint;
				//側面を作成
				if (sideFaceMesh == null) {
					sideFaceMesh = DuctSeparaterVertical.CreateMeshSideFace(Calc.DefaultDivideSetting, shapeOfLower, rightBranch, widthOfLowerBranch, centerOfUpper, widthOfUpper, heightOfUpper, angleOfUpper, radiusInsideOfUpper, radiusOutsideOfUpper, centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch, radiusInsideOfBranch, radiusOutsideOfBranch);
				}
				paintItem.AddMesh(sideFaceMesh);
				drawEntity.AddFillItem(paintItem);
			}
		}
		/// <summary>
		/// 非表示ドローエンティティに隠線アイテム（アイテムは変形前のソース- 変形は指定可能な描画サーフェスの設定に応じて実施）を追加します。
		/// </summary>
		/// <param name="hiddenEntity">使用する非表示ドローエンティティ。</param>
		/// <param name="drawingSurface">プリミティブの描画で使用する、座標変換方法の情報を保持した描画サーフェス。nullは使用しないこと.</param>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface) {
			// The transformed clone feeds only the visible lines and hatch below. The hide meshes
			// are built separately by CreateHideMesh from this instance.
			DuctSeparaterVertical target = Clone() as DuctSeparaterVertical;
			if (drawingSurface != null) {
				Matrix transformMatrix = drawingSurface.TransformMatrix;
				target.Rotate(transformMatrix);
				target.Scale(drawingSurface.TransformScale);
			}

			Math.Rectangle shapeOfLower = target.ShapeOfLower;
			Boolean rightBranch = target.RightBranch;
			double widthOfLowerBranch = target.WidthOfLowerBranch;
			Math.Point centerOfUpper = target.CenterOfUpper;
			double widthOfUpper = target.WidthOfUpper;
			double heightOfUpper = target.HeightOfUpper;
			double angleOfUpper = target.AngleOfUpper;
			double radiusInsideOfUpper = target.RadiusInsideOfUpper;
			double radiusOutsideOfUpper = target.RadiusOutsideOfUpper;
			Math.Point centerOfBranch = target.CenterOfBranch;
			double widthOfBranch = target.WidthOfBranch;
			double heightOfBranch = target.HeightOfBranch;
			double angleOfBranch = target.AngleOfBranch;
			double radiusInsideOfBranch = target.RadiusInsideOfBranch;
			double radiusOutsideOfBranch = target.RadiusOutsideOfBranch;

			//隠線アイテム生成
			HiddenEntityItem hiddenItem = new HiddenEntityItem();
			// The item is hidden within its own entity unless HL_NotHiddenInEntity is set.
			hiddenItem.HiddenLineInEntity = HL_NotHiddenInEntity ? false : true;
			hiddenItem.HiddenLineInItem = true;
			hiddenItem.Insulation = InsulationMesh;

			hiddenItem.CrossLinePenColor = PenColor;
			hiddenItem.CrossLinePenWidth = PenWidth;
			hiddenItem.CrossLinePenPattern = PenPattern;

			Math.Mesh sideFaceMesh = null;
			// Visible lines and hatch are attached only when the shown part is visible and not
			// drawn hidden, the primitive takes part in hidden-line processing, and the entity's
			// pass has not finished.
			if ((!NoneShowPart) && (!HideShowPart) && (!HL_NoneHiddenLine) && (!hiddenEntity.FinishedHiddenLine)) {
				//側面を作成
				if (sideFaceMesh == null) {
					sideFaceMesh = DuctSeparaterVertical.CreateMeshSideFace(Calc.DefaultDivideSetting, shapeOfLower, rightBranch, widthOfLowerBranch, centerOfUpper, widthOfUpper, heightOfUpper, angleOfUpper, radiusInsideOfUpper, radiusOutsideOfUpper, centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch, radiusInsideOfBranch, radiusOutsideOfBranch);
				}

				HiddenLine showItem = new HiddenLine();
				showItem.PenColor = PenColor;
				showItem.PenWidth = PenWidth;
				showItem.PenPattern = PenPattern;

				List<PointFArray> showLineList = null;
				List<PointFArray> hideLineList = null;
				if (showItem != null) {
					showLineList = new List<PointFArray>();
				}
				//メッシュの線分を求める
				sideFaceMesh.GetDrawLine(showLineList, hideLineList);
				if (showItem != null) {
					showItem.AddPolyline(showLineList);
				}

				// The visible line set is added before any hatch, so hatch lines follow it in
				// HiddenLines.
				hiddenItem.HiddenLines.Add(showItem);
				// The hatch uses the same style lookup and pen width rule as the drawing path,
				// with pattern 1.
				if (HatchStyle != 0) {
					float pitch = HatchPitch;
					short hatchStyle = HatchStyle;
					HatchStyle res = Application.HatchStyles.GetHatchStyle(hatchStyle, pitch);
					if (res != null) {
						HiddenLine hatchItem = new HiddenLine();
						hatchItem.PenColor = PenColor;
						hatchItem.PenWidth = (short)(Primitive.GetDrawingHatchPenWidth(res, HatchWidth));
						hatchItem.PenPattern = 1;
						if (sideFaceMesh == null) {
							sideFaceMesh = DuctSeparaterVertical.CreateMeshSideFace(Calc.DefaultDivideSetting, shapeOfLower, rightBranch, widthOfLowerBranch, centerOfUpper, widthOfUpper, heightOfUpper, angleOfUpper, radiusInsideOfUpper, radiusOutsideOfUpper, centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch, radiusInsideOfBranch, radiusOutsideOfBranch);
						}
						hatchItem.AddHatch(sideFaceMesh, res);
						hiddenItem.HiddenLines.Add(hatchItem);
					}
				}
			}

			//隠線処理用メッシュ生成
			Math.Mesh mesh = CreateHideMesh(drawingSurface, 0);
			mesh.DeleteBackFace();
			mesh.PurgeVertex();
			// The same mesh object is added to each list that its flag allows, so any later change
			// to it is seen by all of those lists.
			if (!HL_NoneHideMesh) {
				hiddenItem.HideMeshes.Add(mesh);
				if (!HL_NoneGapHideMesh)
				{
					// The gap mesh is built only when the entity asks for a positive gap and
					// HL_NoneGapHideMesh is off. It is an inflated copy of the outline, kept apart
					// from the plain hide meshes.
					double gap = (double)hiddenEntity.Gap;
					if (gap > 0)
					{
						var gapMesh = CreateHideMesh(drawingSurface, gap);
						gapMesh.DeleteBackFace();
						gapMesh.PurgeVertex();
						hiddenItem.GapHideMeshes.Add(gapMesh);
					}
				}
			}
			if (!HL_NoneCrossLineMesh) {
				hiddenItem.CrossLineMeshes.Add(mesh);
			}
			if (!HL_NoneHideMeshInEntity) {
				hiddenItem.HideMeshesInEntity.Add(mesh);
			}
			if (!HL_NoneCrossLineMeshInEntity) {
				hiddenItem.CrossLineMeshesInEntity.Add(mesh);
			}

			hiddenEntity.Add(hiddenItem);
		}
		/// <summary>
		/// シェーディングエンティティにシェーディングアイテム（アイテムは変形前のソース- 変形は指定可能な描画サーフェスの設定に応じて実施）を追加します。
		/// </summary>
		/// <param name="shadingEntity">使用する隠線エンティティ。</param>
		/// <param name="createSettings">シェーディングアイテム生成のための設定情報。</param>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings) {
			// Shading is skipped for a part that is not shown or is drawn hidden. It uses the
			// untransformed fields and the shading divide setting, not Calc.DefaultDivideSetting.
			if (!NoneShowPart && !HideShowPart) {
				DivideSetting divideSetting = Application.ShadingSettings.DivideSetting;
				//シェードアイテム生成
				ShadingItem metallicItem = new ShadingItem();
				metallicItem.Color = CGColor;
				metallicItem.AlphaType = ShadingAlphaType;
				//合流ダクト
				Math.Mesh mesh = new Math.Mesh();
				if (RightBranch) {
					Math.Rectangle shapeOfLowerRight = DuctPartsCreator.GetShapeOfLowerRight(ShapeOfLower, WidthOfLowerBranch, false, 0, WidthOfUpper, WidthOfBranch, 0);
					Math.Rectangle shapeOfRight = DuctPartsCreator.GetShapeOfRight(ShapeOfLower, CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch);
					DuctPartsCreator.AddMeshElbow(mesh, divideSetting, shapeOfLowerRight, shapeOfRight, RadiusInsideOfBranch, RadiusOutsideOfBranch);
				} else {
					Math.Rectangle shapeOfLowerLeft = DuctPartsCreator.GetShapeOfLowerLeft(ShapeOfLower, false, 0, WidthOfLowerBranch, WidthOfUpper, 0, WidthOfBranch);
					Math.Rectangle shapeOfLeft = DuctPartsCreator.GetShapeOfLeft(ShapeOfLower, CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch);
					DuctPartsCreator.AddMeshElbow(mesh, divideSetting, shapeOfLowerLeft, shapeOfLeft, RadiusInsideOfBranch, RadiusOutsideOfBranch);
				}
				// The branch elbow is handed over on its own, and a fresh mesh is started for the
				// main duct, so no faces are passed twice.
				DuctPartsCreator.AddShadingItemsElbow(shadingEntity, createSettings, mesh, metallicItem);
				//主たるダクト
				mesh = new Math.Mesh();
				Math.Point yVector = ShapeOfLower.YVector;
				Math.Rectangle shapeOfUpper;
				if (Math.Point.Valvavan(CenterOfUpper - ShapeOfLower.Center, yVector) > 0) {
					shapeOfUpper = DuctPartsCreator.GetShapeOfTop(ShapeOfLower, CenterOfUpper, WidthOfUpper, HeightOfUpper, AngleOfUpper);
				} else {
					shapeOfUpper = DuctPartsCreator.GetShapeOfBottom(ShapeOfLower, CenterOfUpper, WidthOfUpper, HeightOfUpper, AngleOfUpper);
				}
				if (RightBranch) {
					Math.Rectangle shapeOfLowerCenter = DuctPartsCreator.GetShapeOfLowerCenter(ShapeOfLower, true, WidthOfLowerBranch, false, 0, WidthOfUpper, WidthOfBranch, 0);
					DuctPartsCreator.AddMeshElbow(mesh, divideSetting, shapeOfLowerCenter, shapeOfUpper, RadiusInsideOfUpper, RadiusOutsideOfUpper);
					DuctPartsCreator.AddShadingItemsElbow(shadingEntity, createSettings, mesh, metallicItem);
				} else {
					Math.Rectangle shapeOfLowerCenter = DuctPartsCreator.GetShapeOfLowerCenter(ShapeOfLower, false, 0, true, WidthOfLowerBranch, WidthOfUpper, 0, WidthOfBranch);
					DuctPartsCreator.AddMeshElbow(mesh, divideSetting, shapeOfLowerCenter, shapeOfUpper, RadiusInsideOfUpper, RadiusOutsideOfUpper);
					DuctPartsCreator.AddShadingItemsElbow(shadingEntity, createSettings, mesh, metallicItem);
				}
				// Normals are recalculated once, after both elbows have been added, and then the
				// item is added to the entity.
				metallicItem.ReCalcNormal(true);
				shadingEntity.Add(metallicItem);
			}
		}
		/// <summary>
		/// プリミティブを平面図専用にしたプリミティブ（変形前のソース）のリストを取得します。
		/// </summary>
		/// <param name="explode2DSettings">平面図用に分解する際の設定情報。</param>
		/// <param name="envelopeData">エンベロープ情報。2次元プリミティブ以外で使用することから、機能拡張のために設けている初期値nullの引数。</param>
		/// <returns>プリミティブターゲットのコレクション。</returns>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, ValleLia.Drawing.EnvelopeData envelopeData) {
			// A fitting whose bounding box lies wholly outside the range returns an empty list
			// before any mesh is built. A box that lies partly inside is exploded in full.
			Box bBox = GetBoundingBox();
			if (explode2DSettings.Range.Contains3D(bBox) == Math.Rectangle.ContainsRes.Not)
				return new PrimitiveList();

			PrimitiveList res = new PrimitiveList();

			// The locals are taken from the untransformed fields, so the 2D pieces are in model
			// coordinates.
			Math.Rectangle shapeOfLower = ShapeOfLower;
			Boolean rightBranch = RightBranch;
			double widthOfLowerBranch = WidthOfLowerBranch;
			Math.Point centerOfUpper = CenterOfUpper;
			double widthOfUpper = WidthOfUpper;
			double heightOfUpper = HeightOfUpper;
			double angleOfUpper = AngleOfUpper;
			double radiusInsideOfUpper = RadiusInsideOfUpper;
			double radiusOutsideOfUpper = RadiusOutsideOfUpper;
			Math.Point centerOfBranch = CenterOfBranch;
			double widthOfBranch = WidthOfBranch;
			double heightOfBranch = HeightOfBranch;
			double angleOfBranch = AngleOfBranch;
			double radiusInsideOfBranch = RadiusInsideOfBranch;
			double radiusOutsideOfBranch = RadiusOutsideOfBranch;
			Math.Mesh sideFaceMesh=null;
			// Lines and hatch are left out when only paint is requested or the shown part is
			// hidden. They are also left out after a finished hidden-line pass unless this
			// primitive opts out of hidden lines.
			if ((!NoneShowPart) && (!HideShowPart) && (!explode2DSettings.PaintOnly)) {
				if ((!explode2DSettings.FinishedHiddenLine) || (HL_NoneHiddenLine)) {
					PrimitiveCreator showTarget = new PrimitiveCreator();
					showTarget.PenColor = PenColor;
					showTarget.PenWidth = PenWidth;
					showTarget.PenPattern = PenPattern;
					if (sideFaceMesh == null) {
						sideFaceMesh = DuctSeparaterVertical.CreateMeshSideFace(Calc.DefaultDivideSetting, shapeOfLower, rightBranch, widthOfLowerBranch, centerOfUpper, widthOfUpper, heightOfUpper, angleOfUpper, radiusInsideOfUpper, radiusOutsideOfUpper, centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch, radiusInsideOfBranch, radiusOutsideOfBranch);
					}
					List<PointFArray> showLineList = null;
					List<PointFArray> hideLineList = null;
					if (showTarget != null) {
						showLineList = new List<PointFArray>();
					}
					sideFaceMesh.GetDrawLine(showLineList, hideLineList);
					if (showTarget != null) {
						showTarget.AddPolyline(showLineList);
					}
					// Each polyline primitive made from the mesh lines is exploded in turn and
					// given this primitive's HL_NoneHiddenLine, so the opt-out carries over to the
					// 2D pieces.
					foreach (Primitive showItem in showTarget.List) {
						showItem.HL_NoneHiddenLine = HL_NoneHiddenLine;
						res.AddRange(showItem.Explode2D(explode2DSettings, null));
					}
					if (HatchStyle != 0) {
						float pitch = HatchPitch;
						short hatchStyle = HatchStyle;
						HatchStyle res2 = Application.HatchStyles.GetHatchStyle(hatchStyle, pitch);
						if (res2 != null) {
							PrimitiveCreator hatchTarget = new PrimitiveCreator();
							hatchTarget.PenColor = PenColor;
							hatchTarget.PenWidth = (short)(Primitive.GetDrawingHatchPenWidth(res2, HatchWidth));
							hatchTarget.PenPattern = 1;
							if (sideFaceMesh == null) {
								sideFaceMesh = DuctSeparaterVertical.CreateMeshSideFace(Calc.DefaultDivideSetting, shapeOfLower, rightBranch, widthOfLowerBranch, centerOfUpper, widthOfUpper, heightOfUpper, angleOfUpper, radiusInsideOfUpper, radiusOutsideOfUpper, centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch, radiusInsideOfBranch, radiusOutsideOfBranch);
							}
							hatchTarget.AddHatch(sideFaceMesh, res2);
							// Hatch primitives are exploded the same way, with the hatch pen width
							// and pattern 1.
							foreach (Primitive hatchItem in hatchTarget.List) {
								hatchItem.HL_NoneHiddenLine = HL_NoneHiddenLine;
								res.AddRange(hatchItem.Explode2D(explode2DSettings, null));
							}
						}
					}
				}
			}
			if (ShowPaint) {
				// Paint needs paint allowed or AlwaysPaint, and it also needs either not
				// paint-only or not AlwaysPaint. For example, NonePaint false with PaintOnly false
				// paints, while PaintOnly true with AlwaysPaint true does not.
				if ((!explode2DSettings.NonePaint) || (AlwaysPaint)) {
					if ((!explode2DSettings.PaintOnly) || (!AlwaysPaint)) {
						PrimitiveCreator paintTarget = new PrimitiveCreator();
						paintTarget.PenColor = PenColor;
						paintTarget.AlphaPaint = AlphaPaint;
						paintTarget.AlwaysPaint = AlwaysPaint;
						if (sideFaceMesh == null) {
							sideFaceMesh = DuctSeparaterVertical.CreateMeshSideFace(Calc.DefaultDivideSetting, shapeOfLower, rightBranch, widthOfLowerBranch, centerOfUpper, widthOfUpper, heightOfUpper, angleOfUpper, radiusInsideOfUpper, radiusOutsideOfUpper, centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch, radiusInsideOfBranch, radiusOutsideOfBranch);
						}
						if (sideFaceMesh != null) {
							paintTarget.AddPaint(sideFaceMesh);
						}
						// The paint primitives are exploded without passing on HL_NoneHiddenLine,
						// unlike the line and hatch pieces.
						foreach (Primitive paintItem in paintTarget.List) {
							res.AddRange(paintItem.Explode2D(explode2DSettings, null));
						}
					}
				}
			}
			return res;
		}
		/// <summary>
		/// スナップ点を追加します。
		/// </summary>
		/// <param name="searchPoints">スナップ点兼位置決め点の探索クラス。</param>
		/// <param name="drawingSurface">プリミティブの描画で使用する、座標変換方法の情報を保持した描画サーフェス。nullは使用しないこと....</param>
		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface) {
			// Fourteen snap points are added, all from the untransformed fields; the surface is
			// passed on to AddPrimitivePoint. The two width variables are filled through ref by
			// the GetPointOf calls.
			double width = 0;
			double widthOfOutside = 0;
			Math.Point xVector;
			Math.Point yVector;
			//下部分中央のスナップ点
			Math.Point centerOfLowerCenter;
			if (RightBranch) {
				// The argument pattern matches the one CreateMeshSideFace uses for the centre
				// segment, so the returned centre and width describe that segment.
				centerOfLowerCenter = DuctPartsCreator.GetPointOfLowerCenter(ShapeOfLower, true, WidthOfLowerBranch, false, 0, WidthOfUpper, WidthOfBranch, 0, ref width);
			} else {
				centerOfLowerCenter = DuctPartsCreator.GetPointOfLowerCenter(ShapeOfLower, false, 0, true, WidthOfLowerBranch, WidthOfUpper, 0, WidthOfBranch, ref width);
			}
			xVector = ShapeOfLower.Vector;
			yVector = ShapeOfLower.YVector;
			// The four corners of the centre segment are its centre plus or minus half its width
			// along X and half the lower height along Y. With unit axes, centre (0,0), width 40
			// and height 20 give (-20,10), (-20,-10), (20,10) and (20,-10).
			searchPoints.AddPrimitivePoint(((centerOfLowerCenter - ((xVector * width) * 0.5)) + ((yVector * ShapeOfLower.Height) * 0.5)), drawingSurface);
			searchPoints.AddPrimitivePoint(((centerOfLowerCenter - ((xVector * width) * 0.5)) - ((yVector * ShapeOfLower.Height) * 0.5)), drawingSurface);
			searchPoints.AddPrimitivePoint(((centerOfLowerCenter + ((xVector * width) * 0.5)) + ((yVector * ShapeOfLower.Height) * 0.5)), drawingSurface);
			searchPoints.AddPrimitivePoint(((centerOfLowerCenter + ((xVector * width) * 0.5)) - ((yVector * ShapeOfLower.Height) * 0.5)), drawingSurface);
			//下部分外側のスナップ点
			Math.Point centerOfLowerOutside;
			// Only the two far corners of the outer segment are added, on +X for a right branch
			// and on -X for a left one. Its inner corners coincide with the centre segment's
			// corners.
			if (RightBranch) {
				centerOfLowerOutside = DuctPartsCreator.GetPointOfLowerRight(ShapeOfLower, WidthOfLowerBranch, false, 0, WidthOfUpper, WidthOfBranch, 0, ref widthOfOutside);
				searchPoints.AddPrimitivePoint(((centerOfLowerOutside + ((xVector * widthOfOutside) * 0.5)) + ((yVector * ShapeOfLower.Height) * 0.5)), drawingSurface);
				searchPoints.AddPrimitivePoint(((centerOfLowerOutside + ((xVector * widthOfOutside) * 0.5)) - ((yVector * ShapeOfLower.Height) * 0.5)), drawingSurface);
			} else {
				centerOfLowerOutside = DuctPartsCreator.GetPointOfLowerLeft(ShapeOfLower, false, 0, WidthOfLowerBranch, WidthOfUpper, 0, WidthOfBranch, ref widthOfOutside);
				searchPoints.AddPrimitivePoint(((centerOfLowerOutside - ((xVector * widthOfOutside) * 0.5)) + ((yVector * ShapeOfLower.Height) * 0.5)), drawingSurface);
				searchPoints.AddPrimitivePoint(((centerOfLowerOutside - ((xVector * widthOfOutside) * 0.5)) - ((yVector * ShapeOfLower.Height) * 0.5)), drawingSurface);
			}
			//主ダクトの枠のスナップ点
			Math.Rectangle shapeOfUpper;
			// The same top or bottom choice as in the mesh builder, so the snap points match the
			// drawn end.
			if (Math.Point.Valvavan(CenterOfUpper - ShapeOfLower.Center, ShapeOfLower.YVector) > 0)
				shapeOfUpper = DuctPartsCreator.GetShapeOfTop(ShapeOfLower, CenterOfUpper, WidthOfUpper, HeightOfUpper, AngleOfUpper);
			else
				shapeOfUpper = DuctPartsCreator.GetShapeOfBottom(ShapeOfLower, CenterOfUpper, WidthOfUpper, HeightOfUpper, AngleOfUpper);

			// The upper corners use the end rectangle's own axes and sizes around CenterOfUpper,
			// so they follow AngleOfUpper.
			xVector = shapeOfUpper.Vector;
			yVector = shapeOfUpper.YVector;
			searchPoints.AddPrimitivePoint(((CenterOfUpper - ((xVector * shapeOfUpper.Width) * 0.5)) + ((yVector * shapeOfUpper.Height) * 0.5)), drawingSurface);
			searchPoints.AddPrimitivePoint(((CenterOfUpper - ((xVector * shapeOfUpper.Width) * 0.5)) - ((yVector * shapeOfUpper.Height) * 0.5)), drawingSurface);
			searchPoints.AddPrimitivePoint(((CenterOfUpper + ((xVector * shapeOfUpper.Width) * 0.5)) + ((yVector * shapeOfUpper.Height) * 0.5)), drawingSurface);
			searchPoints.AddPrimitivePoint(((CenterOfUpper + ((xVector * shapeOfUpper.Width) * 0.5)) - ((yVector * shapeOfUpper.Height) * 0.5)), drawingSurface);

			//合流ダクトの枠のスナップ点
			Math.Rectangle shapeOfBranch;
			if (RightBranch) {
				shapeOfBranch = DuctPartsCreator.GetShapeOfRight(ShapeOfLower, CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch);
			} else {
				shapeOfBranch = DuctPartsCreator.GetShapeOfLeft(ShapeOfLower, CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch);
			}
			// The branch corners likewise use the branch end rectangle's axes around
			// CenterOfBranch.
			xVector = shapeOfBranch.Vector;
			yVector = shapeOfBranch.YVector;
			searchPoints.AddPrimitivePoint(((CenterOfBranch - ((xVector * shapeOfBranch.Width) * 0.5)) + ((yVector * shapeOfBranch.Height) * 0.5)), drawingSurface);
			searchPoints.AddPrimitivePoint(((CenterOfBranch - ((xVector * shapeOfBranch.Width) * 0.5)) - ((yVector * shapeOfBranch.Height) * 0.5)), drawingSurface);
			searchPoints.AddPrimitivePoint(((CenterOfBranch + ((xVector * shapeOfBranch.Width) * 0.5)) + ((yVector * shapeOfBranch.Height) * 0.5)), drawingSurface);
			searchPoints.AddPrimitivePoint(((CenterOfBranch + ((xVector * shapeOfBranch.Width) * 0.5)) - ((yVector * shapeOfBranch.Height) * 0.5)), drawingSurface);
		}
		/// <summary>
		/// 図形に外接するボックス（直方体）を取得します。
		/// </summary>
		/// <returns>取得したボックス（直方体）。</returns>
		public override Box GetBoundingBox() {
			// The box is built from twelve points, the four edges of each of the lower, upper and
			// branch rectangles. Bend bulges between them are not sampled.
			PointArray pa = new PointArray();
			Math.Rectangle shapeOfUpper;

			Math.Point yVector = this.ShapeOfLower.YVector;
			if (Math.Point.Valvavan(CenterOfUpper - ShapeOfLower.Center, yVector) > 0)
				shapeOfUpper = DuctPartsCreator.GetShapeOfTop(ShapeOfLower, CenterOfUpper, WidthOfUpper, HeightOfUpper, AngleOfUpper);
			else
				shapeOfUpper= DuctPartsCreator.GetShapeOfBottom(ShapeOfLower, CenterOfUpper, WidthOfUpper, HeightOfUpper, AngleOfUpper);

			Math.Rectangle shapeOfBranch;
			if (RightBranch)
				shapeOfBranch = DuctPartsCreator.GetShapeOfRight(ShapeOfLower, CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch);
			else
				shapeOfBranch = DuctPartsCreator.GetShapeOfLeft(ShapeOfLower, CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch);

			// The index runs from 0 to 3, one pass for each edge of every rectangle.
			for (int i = 0; i < 4; i++) {
				 pa.Add(ShapeOfLower.get_Edge(i));
				 pa.Add(shapeOfUpper.get_Edge(i));
				 pa.Add(shapeOfBranch.get_Edge(i));
			}

			Math.Point min = pa[0];
			Math.Point max = pa[0];
			Math.Point yMin = pa[0];
			Math.Point yMax = pa[0];
			Math.Point zMin = pa[0];
			Math.Point zMax = pa[0];

			// Extremes are searched along the lower rectangle's X, Y and normal axes, so the box
			// is aligned with that rectangle and not with the world axes. Because the test is >=
			// 0, a tie moves the extreme to the later point.
			foreach (Math.Point point in pa)
			{
				// For example, points that project to 0, 5 and 3 on Vector move max from 0 to 5
				// and then keep it at 5, because 3 minus 5 is negative.
				if ((point - max).ComponentsOfVector(ShapeOfLower.Vector) >= 0)
					max = point;
				if ((point - min).ComponentsOfVector(-ShapeOfLower.Vector) >= 0)
					min = point;
				if ((point - yMax).ComponentsOfVector(ShapeOfLower.YVector) >= 0)
					yMax = point;
				if ((point - yMin).ComponentsOfVector(-ShapeOfLower.YVector) >= 0)
					yMin = point;
				if ((point - zMax).ComponentsOfVector(ShapeOfLower.Normal) >= 0)
					zMax = point;
				if ((point - zMin).ComponentsOfVector(-ShapeOfLower.Normal) >= 0)
					zMin = point;
			}

			Box res = new Box();
			res.Vector = ShapeOfLower.Vector;
			res.Normal = ShapeOfLower.Normal;
			// Each size is the distance between the two extremes measured along its axis.
			res.Width = (max - min).ComponentsOfVector(ShapeOfLower.Vector);
			res.Height = (yMax - yMin).ComponentsOfVector(ShapeOfLower.YVector);
			res.Depth = (zMax - zMin).ComponentsOfVector(ShapeOfLower.Normal);
			// The X and Y parts of the centre are midpoints of the extremes, but the normal part
			// is zMin, so the centre sits on the lowest plane. For example, zMin 0 and zMax 30
			// give depth 30 and a normal component of 0.
			res.Center = ShapeOfLower.Normal * (zMin.ComponentsOfVector(ShapeOfLower.Normal)) + ShapeOfLower.YVector * ((yMax + yMin) * 0.5).ComponentsOfVector(ShapeOfLower.YVector) + ShapeOfLower.Vector * ((max + min) * 0.5).ComponentsOfVector(ShapeOfLower.Vector);

			return res;
		}
		/// <summary>
		/// 図形を平行移動して変形します。
		/// </summary>
		/// <param name="vector">移動量ベクトル。</param>
		public override void Move(Math.Point vector) {
			// Only the three positional members move; sizes, radii, angles and RightBranch stay as
			// they are.
			ShapeOfLower += vector;
			CenterOfUpper += vector;
			CenterOfBranch += vector;
		}
		/// <summary>
		/// 図形を回転移動して変形します。
		/// </summary>
		/// <param name="mat">回転要素を持つ座標変換行列。</param>
		public override void Rotate(Matrix mat) {
			// The matrix is applied to the lower rectangle and the two centres; the scalar fields,
			// including both angles, are not changed.
			ShapeOfLower *= mat;
			CenterOfUpper *= mat;
			CenterOfBranch *= mat;
		}
		/// <summary>
		/// 図形を拡大縮小して変形します。
		/// </summary>
		/// <param name="scale">拡大縮小率。</param>
		public override void Scale(double scale) {
			// Every length and position is multiplied about the origin, so scale 2 turns a 100
			// width into 200 and a radius of 5 into 10. The angles and RightBranch are not
			// changed.
			ShapeOfLower *= scale;
			WidthOfLowerBranch *= scale;
			CenterOfUpper *= scale;
			WidthOfUpper *= scale;
			HeightOfUpper *= scale;
			RadiusInsideOfUpper *= scale;
			RadiusOutsideOfUpper *= scale;
			CenterOfBranch *= scale;
			WidthOfBranch *= scale;
			HeightOfBranch *= scale;
			RadiusInsideOfBranch *= scale;
			RadiusOutsideOfBranch *= scale;
		}
		/// <summary>
		/// 図形を座標軸に対して反転して変形します。
		/// </summary>
		/// <param name="x">X座標軸を基準にして反転する。</param>
		/// <param name="y">Y座標軸を基準にして反転する。</param>
		/// <param name="z">Z座標軸を基準にして反転する。</param>
		public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z) {
			// The lower rectangle and both centres are mirrored on the chosen axes; RightBranch
			// and the scalar fields keep their values.
			ShapeOfLower.Reverse(x, y, z);
			CenterOfUpper.Reverse(x, y, z);
			CenterOfBranch.Reverse(x, y, z);
		}
		/// <summary>
		/// 寸法表示の座標のプリミティブを基準にした長さが変化しないパラメトリック点情報をデータフォーマットで取得します。
		/// </summary>
		/// <param name="targetName">値の設定先の名前。</param>
		/// <param name="parameter">値の設定先。</param>
		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter) {
		}
		/// <summary>
		/// 寸法表示の座標のプリミティブを基準にした長さが変化するパラメトリック点情報をデータフォーマットで取得します。
		/// </summary>
		/// <param name="vectorBaseAxis">長さ軸の基準方向を示すベクトル。</param>
		/// <param name="axis">指定できるパラメトリック軸。</param>
		/// <param name="targetName">値の設定先の名前。</param>
		/// <param name="parameter">値の設定先。</param>
		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, Primitive.ParameterAxis axis, string targetName, SettingsProvider parameter) {
		}
		/// <summary>
		/// ペン色を得る。
		/// </summary>
		/// <returns>ペン色。</returns>
		public override short GetPenColor() {
			// Returns the stored field as is; the drawing paths read the same field directly.
			return this.PenColor;
		}
		/// <summary>
		/// ペン幅を得る。
		/// </summary>
		/// <returns>ペン幅。</returns>
		public override short GetPenWidth() {
			return this.PenWidth;
		}
		/// <summary>
		/// ペンパターンを得る。
		/// </summary>
		/// <returns>ペンパターン。</returns>
		public override short GetPenPattern() {
			return this.PenPattern;
		}
		/// <summary>
		///ハッチスタイルを得る。
		/// </summary>
		/// <returns>ハッチスタイル。</returns>
		public override short GetHatchStyle() {
			return this.HatchStyle;
		}
		/// <summary>
		///ハッチピッチ。
		/// </summary>
		/// <returns>ハッチピッチ。</returns>
		public override float GetHatchPitch() {
			return this.HatchPitch;
		}
		/// <summary>
		///ハッチ幅。
		/// </summary>
		/// <returns>ハッチ幅。</returns>
		public override short GetHatchWidth() {
			return this.HatchWidth;
		}
		/// <summary>
		/// CG色を得る。
		/// </summary>
		/// <returns>CG色。</returns>
		public override uint GetCGColor() {
			// Returns the stored value, which after Read may be the value derived from the pen
			// colour when no CGColor key was present.
			return this.CGColor;
		}
		/// <summary>
		/// ペン色を設定する。
		/// </summary>
		/// <param name="penColor">設定値のペン色。</param>
		public override void SetPenColor(short penColor) {
			// Only the pen colour changes; CGColor keeps its value and is not derived again.
			this.PenColor = penColor;
		}
		/// <summary>
		/// ペン幅を設定する。
		/// </summary>
		/// <param name="penWidth">設定値のペン幅。</param>
		public override void SetPenWidth(short penWidth) {
			this.PenWidth = penWidth;
		}
		/// <summary>
		/// ペンパターンを設定する。
		/// </summary>
		/// <param name="penPattern">設定値のペンパターン。</param>
		public override void SetPenPattern(short penPattern) {
			this.PenPattern = penPattern;
		}
		/// <summary>
		///ハッチスタイルを設定する。
		/// </summary>
		/// <param name="hatchStyle">設定値のハッチスタイル。</param>
		public override void SetHatchStyle(short hatchStyle) {
			this.HatchStyle = hatchStyle;
		}
		/// <summary>
		///ハッチピッチを設定する。
		/// </summary>
		/// <param name="hatchPitch">設定値のハッチピッチ。</param>
		public override void SetHatchPitch(float hatchPitch) {
			this.HatchPitch = hatchPitch;
		}
		/// <summary>
		///ハッチ幅を設定する。
		/// </summary>
		/// <param name="hatchWidth">設定値のハッチ幅。</param>
		public override void SetHatchWidth(short hatchWidth) {
			this.HatchWidth = hatchWidth;
		}
		/// <summary>
		/// CG色を設定する。
		/// </summary>
		/// <param name="cgColor">設定値のCG色。</param>
		public override void SetCGColor(uint cgColor) {
			// Stored as given; the shading path uses it as the shading item colour.
			this.CGColor = cgColor;
		}

        /// <summary>
        /// 個別プリミティブのパラメータを編集する画面における基点を返します。
        /// </summary>
        /// <returns>基点の値。</returns>
        public override Math.Point GetBasePoint()
        {
            // The lower rectangle's centre is the base point, the same point Move and Rotate carry
            // along with the two end centres.
            return this.ShapeOfLower.Center;
		}

		/// <summary>
		/// 対象のプリミティブの近さをチェックします。(オーバーライド対象)
		/// </summary>
		/// <param name="primitive">チェックする対象のプリミティブ</param>
		/// <param name="epsilon">誤差</param>
		/// <returns>近い。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNear(Primitive primitive, double epsilon)
		{
			// A primitive of another type is never near. Comparison stops at the first field that
			// differs.
			DuctSeparaterVertical target = primitive as DuctSeparaterVertical;
			if (target == null)
				return false;
			// Only geometric fields are compared; pen, hatch and CGColor settings do not affect
			// the result.
			if (!ShapeOfLower.IsNear(target.ShapeOfLower, epsilon))
				return false;

			if (!Calc.IsNearValue(WidthOfLowerBranch, target.WidthOfLowerBranch, epsilon))
				return false;
			// The branch side must match exactly, since a right and a left branch give different
			// geometry even when all sizes agree.
			if (RightBranch != target.RightBranch)
				return false;

			// The two centre points are compared without the epsilon argument, unlike the scalar
			// fields around them.
			if (!CenterOfUpper.IsNear(target.CenterOfUpper))
				return false;
			if (!Calc.IsNearValue(WidthOfUpper, target.WidthOfUpper, epsilon))
				return false;
			if (!Calc.IsNearValue(HeightOfUpper, target.HeightOfUpper, epsilon))
				return false;
			if (!Calc.IsNearValue(AngleOfUpper, target.AngleOfUpper, epsilon))
				return false;
			if (!Calc.IsNearValue(RadiusInsideOfUpper, target.RadiusInsideOfUpper, epsilon))
				return false;
			if (!Calc.IsNearValue(RadiusOutsideOfUpper, target.RadiusOutsideOfUpper, epsilon))
				return false;

			if (!CenterOfBranch.IsNear(target.CenterOfBranch))
				return false;
			if (!Calc.IsNearValue(WidthOfBranch, target.WidthOfBranch, epsilon))
				return false;
			if (!Calc.IsNearValue(HeightOfBranch, target.HeightOfBranch, epsilon))
				return false;
			if (!Calc.IsNearValue(AngleOfBranch, target.AngleOfBranch, epsilon))
				return false;
			if (!Calc.IsNearValue(RadiusInsideOfBranch, target.RadiusInsideOfBranch, epsilon))
				return false;
			if (!Calc.IsNearValue(RadiusOutsideOfBranch, target.RadiusOutsideOfBranch, epsilon))
				return false;

			// Reached only when every compared field matched, so both fittings share the same
			// lower rectangle, branch side, end centres, sizes, angles and radii.
			return true;
		}
	}
}
