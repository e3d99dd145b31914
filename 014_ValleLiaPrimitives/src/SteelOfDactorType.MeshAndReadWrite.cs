/*
 * Builds the solid mesh of a section-steel primitive, picks its broken-line and edge segments from
 * fixed point indices, and copies, reads and writes its properties. The instance CreateMesh passes
 * the stored dimensions to a static overload. That overload can enlarge the shape by a gap, rounds
 * the sizes, takes vertex positions from GetPoints and joins them into quadrilateral faces by
 * fixed index. IsShowBrokenLine decides from HaveBrokenLine and a fixed set of direction values
 * whether broken lines apply, and GetBrokenLines picks point pairs by the first direction bit it
 * finds set. Read and Write use the same key-plus-member-name scheme, so every value written can
 * be found again on reading.
 */
using System;
using System.Collections.Generic;

using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Shading;

namespace ValleLia.Primitives
{
    /// <summary>
    /// 断面形鋼
    /// </summary>
    public partial class SteelOfDactorType : Primitive
    {
        /// <summary>
        /// 破線を表示しなければならないのか？
        /// </summary>
        /// <param name="direction"></param>
        /// <returns></returns>
        private bool IsShowBrokenLine(byte direction)
        {
            // With HaveBrokenLine false, every direction value gives false.
            if (HaveBrokenLine == false)
            {
                return false;
            }
            else
            {
                // Only these exact values return true, so combined values such as 7 or 12 fall
                // through to false. Values 1, 2 and 3 pass here but set none of the bits 4, 8, 16
                // or 32 that GetBrokenLines tests, so that method returns an empty list for them.
                switch (direction)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 8:
                    case 9:
                    case 10:
                    case 16:
                    case 32:
                        return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 断面形鋼の破線用の直線を取得
        /// </summary>
        /// <param name="points">外形用の全線分</param>
        /// <param name="direction">直線方向</param>
        /// <returns></returns>
        private List<Math.Line> GetBrokenLines(PointArray points, byte direction)
        {
            // Each line joins point i to point i + 14 (9–23, 12–26, 10–24, 7–21, 11–25, 8–22), the
            // same offset GetSideIndexList uses between its two sides. The array therefore needs
            // at least 27 points.
            var ret = new List<Math.Line>();
            if ((direction & 4) != 0)
            {
                var lineA = new Math.Line(points[9], points[23]);
                ret.Add(lineA);
                var lineB = new Math.Line(points[12], points[26]);
                ret.Add(lineB);
            }
            else if ((direction & 8) != 0)
            {
                var lineA = new Math.Line(points[10], points[24]);
                ret.Add(lineA);
                var lineB = new Math.Line(points[7], points[21]);
                ret.Add(lineB);
            }
            else if ((direction & 16) != 0)
            {
                var lineA = new Math.Line(points[10], points[24]);
                ret.Add(lineA);
                var lineB = new Math.Line(points[9], points[23]);
                ret.Add(lineB);
                if (CutTypeOfLower == CutTypeFlag.Left || CutTypeOfUpper == CutTypeFlag.Right)
                {
                    var lineThroatA = new Math.Line(points[11], points[25]);
                    ret.Add(lineThroatA);
                    var lineThroatB = new Math.Line(points[8], points[22]);
                    ret.Add(lineThroatB);

                }
                // These two lines are added for bit 16 whatever the cut types are, after any extra
                // lines, so they come last in the list.
                var lineD = new Math.Line(points[12], points[26]);
                ret.Add(lineD);
                var lineC = new Math.Line(points[7], points[21]);
                ret.Add(lineC);
            }
            else if ((direction & 32) != 0)
            {
                var lineA = new Math.Line(points[11], points[25]);
                ret.Add(lineA);
                var lineB = new Math.Line(points[8], points[22]);
                ret.Add(lineB);
            }
            return ret;
        }

        /// <summary>
        /// 下面側の辺を取得
        /// </summary>
        /// <returns></returns>
        public PointArray GetLowerEdges()
        {
            // GetSideIndexList(true) yields 0 to 13, so the result is edges[0] to edges[13] in
            // that order. Edges must therefore hold at least 14 points.
            var retPoints = new PointArray();
            var edges = this.Edges;
            var indexList = GetSideIndexList(true);
            for (int index = 0; index < indexList.Length; index++)
            {
                var point = edges[indexList[index]];
                retPoints.Add(point);
            }
            return retPoints;

        }

        /// <summary>
        /// メッシュ作成
        /// </summary>
        /// <param name="divideSetting"></param>
        /// <returns></returns>
        public override Math.Mesh CreateMesh(DivideSetting divideSetting)
        {
            // Passes a gap of 0, so the static overload skips the enlargement and only rounds the
            // stored sizes.
            return CreateMesh(BasePoint, Normal, Vector, HeightA, HeightB, HeightLip, Thickness, Depth, CutTypeOfLower, CutAngleOfLower, CutTypeOfUpper, CutAngleOfUpper, 0);
        }
        /// <summary>
        /// Works only on its arguments and never touches an instance, so callers can build a mesh
        /// for any size without creating a primitive.
        /// </summary>
        public static Math.Mesh CreateMesh(Math.Point basePoint, Math.Point normal, Math.Point vector, double heightA, double heightB, double heightLip, double thickness, double depth, CutTypeFlag cutTypeOfLower, double cutAngleOfLower, CutTypeFlag cutTypeOfUpper, double cutAngleOfUpper, double gap = 0)
        {
            Math.Mesh mesh;
            // The gap is compared to exactly zero. A negative gap runs the same steps and makes
            // every size smaller by twice its magnitude.
            if (gap != 0)
            {
                //隙間がある場合は隙間の分だけスタート地点をずらしてアレンジする
                //接線分動かす
                var tangentOffset = vector * gap;
                // The base point moves back by gap along vector and by gap along cross(normal,
                // vector). Each size then grows by twice the gap: with gap 0.5, heightA 100
                // becomes 101 and thickness 3.2 becomes 4.2.
                basePoint -= tangentOffset;
                //法線分動かす
                var verticalOffset = Math.Point.Cross(normal, vector) * gap;
                basePoint += verticalOffset;
                //大きさ修正
                var doubleGap = gap * 2;
                heightA = doubleGap + heightA;
                heightB = doubleGap + heightB;
                heightLip = doubleGap + heightLip;
                depth = doubleGap + depth;
                thickness = doubleGap + thickness;
            }

            // Rounding comes after the gap is added, so GetPoints receives the enlarged sizes
            // already rounded by Calc.Round. The base point and the cut angles are not rounded.
            heightA = Calc.Round(heightA);
            heightB = Calc.Round(heightB);
            heightLip = Calc.Round(heightLip);
            depth = Calc.Round(depth);
            thickness = Calc.Round(thickness);

            // The faces below use indices up to 67, so the point array from GetPoints must hold at
            // least 68 vertices in the layout these indices assume.
            var points = GetPoints(basePoint, normal, vector, heightA, heightB, heightLip, thickness, depth, cutTypeOfLower, cutAngleOfLower, cutTypeOfUpper, cutAngleOfUpper);
            mesh = new Math.Mesh();
            // Vertices must be added before any face, because AddFace refers to them only by their
            // position in this array.
            mesh.AddVertex(points);
            //左上カット面-立体面
            mesh.AddFace(11, 12, 26, 25, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1);
            // Each AddFace call takes four vertex indices and four FaceEdgeFlags values cast from
            // the integers 0, 1 and 256. Reordering the indices of a face changes which edge each
            // flag goes with. Faces such as 12, 13, 27, 26 join a point below 14 with its partner
            // 14 higher, forming the side walls between the two copies of the profile.
            mesh.AddFace(12, 13, 27, 26, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1);
            // Points 28 to 47 pair with points 48 to 67, offset by 20 (34 with 54, 47 with 67, 44
            // with 64). The later faces from 13, 12, 11, 34 through 6, 39, 8, 7 use only indices
            // 0–13 and 28–47. Those from 27, 54, 25, 26 onward use only indices 14–27 and 48–67.
            mesh.AddFace(13, 34, 54, 27, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1);
            //左カット面-直線面
            mesh.AddFace(34, 1, 15, 54, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)0);
            //リップ先端面
            mesh.AddFace(1, 47, 67, 15, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1);
            //リップ裏面
            mesh.AddFace(47, 44, 64, 67, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256);
            //リップ上面
            mesh.AddFace(10, 11, 25, 24, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256);

            //twf上面-直線面
            mesh.AddFace(2, 16, 64, 44, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1);
            //twf先端面
            mesh.AddFace(2, 28, 48, 16, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1);
            //twf下面-直線面
            mesh.AddFace(28, 33, 53, 48, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256);
            //右カット面-直線面
            mesh.AddFace(10, 24, 23, 9, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1);
            //右下カット面-右カット
            mesh.AddFace(33, 3, 17, 53, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256);
            //リップ下面
            mesh.AddFace(3, 43, 63, 17, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1);
            //リップ裏面
            mesh.AddFace(43, 40, 60, 63, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256);
            //リップ先端面
            mesh.AddFace(8, 9, 23, 22, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256);

            //三角おでき-１次面
            mesh.AddFace(4, 18, 60, 40, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1);
            //tｗフィレット-１次面-フィレット
            mesh.AddFace(4, 39, 59, 18, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1);
            //ｗフィレット-１次面
            mesh.AddFace(6, 20, 59, 39, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)0, (Math.Mesh.FaceEdgeFlags)1);
            //ｗフィレット-２次面
            mesh.AddFace(6, 7, 21, 20, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1);
            //三角おでき-２次面
            mesh.AddFace(7, 8, 22, 21, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1);

            //左カット上向きの側面
            mesh.AddFace(13, 12, 11, 34, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1);
            //リップ先端面
            mesh.AddFace(1, 34, 11, 47, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1);
            //リップ裏面
            mesh.AddFace(47, 11, 10, 44, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1);
            //twf先端面
            mesh.AddFace(2, 44, 10, 28, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1);
            //twf下面
            mesh.AddFace(28, 10, 9, 33, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1);

            //右カット左向き側面（リップ下面）
            mesh.AddFace(3, 33, 9, 43, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1);
            //右カット左向き側面（リップ先端）
            mesh.AddFace(43, 9, 8, 40, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1);

            //斜め1次面
            mesh.AddFace(4, 40, 8, 39, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1);
            //斜め2次面
            mesh.AddFace(6, 39, 8, 7, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1);
            //ｗフィレット下面
            mesh.AddFace(27, 54, 25, 26, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1);
            //リップ先端面
            mesh.AddFace(15, 67, 25, 54, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1);
            //リップ上面
            mesh.AddFace(67, 64, 24, 25, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256);
            //twf上面
            mesh.AddFace(16, 48, 24, 64, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1);
            //twf先端面
            mesh.AddFace(48, 53, 23, 24, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256);
            //リップ下面
            mesh.AddFace(17, 63, 23, 53, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1);
            //リップ先端面
            mesh.AddFace(63, 60, 22, 23, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256);
            //三角おでき
            mesh.AddFace(18, 59, 22, 60, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1);
            //ウェブフィレット
            mesh.AddFace(20, 21, 22, 59, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)1, (Math.Mesh.FaceEdgeFlags)256, (Math.Mesh.FaceEdgeFlags)1);
            // The mesh holds 38 quadrilateral faces added in a fixed order. Code that relies on
            // face order must change together with these calls.
            return mesh;
        }


        /// <summary>
        /// 断面形鋼の法線方向に垂直な辺を取得
        /// </summary>
        /// <returns></returns>
        public List<Math.Line> GetNormalDirOuterLines()
        {
            // Returns four lines in a fixed order, joining edges[i + 14] to edges[i] for i = 1, 2,
            // 4 and 3. The result is the same whatever the cut types are, and Edges needs at least
            // 19 points.
            var edges = Edges;
            List<Math.Line> ret = new List<Math.Line>();
            var line41 = new Math.Line(edges[15], edges[1]);
            ret.Add(line41);
            var line42 = new Math.Line(edges[16], edges[2]);
            ret.Add(line42);
            var line43 = new Math.Line(edges[18], edges[4]);
            ret.Add(line43);
            var line44 = new Math.Line(edges[17], edges[3]);
            ret.Add(line44);
            return ret;
        }
        /// <summary>
        /// 断面形鋼の辺の番号を示す
        /// </summary>
        /// <param name="isNormalStartSide"></param>
        /// <returns></returns>
        public int[] GetSideIndexList(bool isNormalStartSide)
        {
            // Always returns 14 indices. True gives 0 to 13 and false gives 14 to 27; for example,
            // with false, position 3 holds 17.
            int[] ret = new int[14];
            for (int index = 0; index < 14; index++)
            {
                int lineIndex;
                if (isNormalStartSide == true)
                {
                    lineIndex = index;
                }
                else
                {
                    lineIndex = index + 14;
                }
                ret[index] = lineIndex;
            }
            return ret;
        }

        public override Primitive Clone()
        {
            // A new instance from the parameterless constructor receives every value through Copy,
            // so Copy alone decides which members a clone carries.
            var ret = new SteelOfDactorType();
            ret.Copy(this);
            return ret;
        }

        public override void Copy(Primitive sourcePrimitive)
        {
            // Base members are copied first. The as cast means a source of another Primitive type
            // copies only the base part and raises no exception.
            base.Copy(sourcePrimitive);
            var source = sourcePrimitive as SteelOfDactorType;
            if (source != null)
            {
                PenColor = source.PenColor;
                PenWidth = source.PenWidth;
                PenPattern = source.PenPattern;
                HatchStyle = source.HatchStyle;
                HatchPitch = source.HatchPitch;
                HatchWidth = source.HatchWidth;
                CGColor = source.CGColor;
                // The point, vectors, sizes, cut settings and broken-line flag are copied together
                // with the pen, hatch and color values. CreateMesh of the clone then gives the
                // same shape as the source.
                BasePoint = source.BasePoint;
                Normal = source.Normal;
                Vector = source.Vector;
                HeightA = source.HeightA;
                HeightB = source.HeightB;
                HeightLip = source.HeightLip;
                Thickness = source.Thickness;
                Depth = source.Depth;
                HaveBrokenLine = source.HaveBrokenLine;
                CutTypeOfLower = source.CutTypeOfLower;
                CutAngleOfLower = source.CutAngleOfLower;
                CutTypeOfUpper = source.CutTypeOfUpper;
                CutAngleOfUpper = source.CutAngleOfUpper;
            }
        }

        public override void Read(DictionaryReader reader, string key)
        {
            // Each key is the given key followed by the member name from nameof, matching Write.
            // Renaming one of these members changes its key, and data stored under the old key is
            // no longer found.
            base.Read(reader, key);
            reader.ReadInt16(key + nameof(PenColor), ref this.PenColor);
            reader.ReadInt16(key + nameof(PenWidth), ref this.PenWidth);
            reader.ReadInt16(key + nameof(PenPattern), ref this.PenPattern);

            reader.ReadInt16(key + nameof(HatchStyle), ref this.HatchStyle);
            reader.ReadSingle(key + nameof(HatchPitch), ref this.HatchPitch);
            reader.ReadInt16(key + nameof(HatchWidth), ref this.HatchWidth);
            // PenColor is read before CGColor, so the fallback can use it. When no CGColor entry
            // exists, the color comes from the application palette entry for PenColor if that
            // index is valid, and is 0 otherwise.
            if (reader.ReadUInt32(key + nameof(CGColor), ref this.CGColor) == false)
            {
                //取得できない場合は線分色から求める
                if (Application.Colors.IsEnableIndex(PenColor))
                {
                    CGColor = (UInt32)Application.Colors[PenColor].Color.ToArgb();
                }
                else
                {
                    CGColor = 0;
                }
            }
            // The base point uses ReadPoint while the normal and direction use ReadVector,
            // matching the WritePoint and WriteVector calls in Write.
            reader.ReadPoint(key + nameof(BasePoint), ref this.BasePoint);
            reader.ReadVector(key + nameof(Normal), ref this.Normal);
            reader.ReadVector(key + nameof(Vector), ref this.Vector);
            reader.ReadDouble(key + nameof(HeightA), ref this.HeightA);
            reader.ReadDouble(key + nameof(HeightB), ref this.HeightB);
            reader.ReadDouble(key + nameof(HeightLip), ref this.HeightLip);
            reader.ReadDouble(key + nameof(Thickness), ref this.Thickness);
            reader.ReadDouble(key + nameof(Depth), ref this.Depth);
            reader.ReadBoolean(key + nameof(HaveBrokenLine), ref this.HaveBrokenLine);
            // The cut types are read as enums and the cut angles as doubles, mirroring the
            // WriteEnum and WriteDouble calls in Write.
            reader.ReadEnum(key + nameof(CutTypeOfLower), ref this.CutTypeOfLower);
            reader.ReadDouble(key + nameof(CutAngleOfLower), ref this.CutAngleOfLower);
            reader.ReadEnum(key + nameof(CutTypeOfUpper), ref this.CutTypeOfUpper);
            reader.ReadDouble(key + nameof(CutAngleOfUpper), ref this.CutAngleOfUpper);
        }

        public override void Write(DictionaryWriter writer, string key)
        {
            // The base part is written first under the same key, as Read reads it first.
            base.Write(writer, key);
            // Each value is copied to a local of the written type before it is written. The local
            // types must stay in step with the reader calls: HatchPitch is a float read by
            // ReadSingle, and the pen and hatch values are Int16.
            double cutAngleOfUpper;
            double cutAngleOfLower;
            bool haveBrokenLine;
            double depth;
            double thickness;
            double heightLip;
            double heightB;
            double heightA;
            UInt32 cgcolor;
            short hatchWidth;
            float hatchPitch;
            short hatchStyle;

            short penPattern;
            short penWidth;
            short penColor;
            // 線分色
            penColor = PenColor;
            writer.WriteInt16(key + nameof(PenColor), penColor);
            // 線分太さ
            penWidth = PenWidth;
            writer.WriteInt16(key + nameof(PenWidth), penWidth);
            // 線種
            penPattern = PenPattern;
            writer.WriteInt16(key + nameof(PenPattern), penPattern);
            // ハッチング線種
            hatchStyle = HatchStyle;
            writer.WriteInt16(key + nameof(HatchStyle), hatchStyle);
            // ハッチングピッチ
            hatchPitch = HatchPitch;
            writer.WriteSingle(key + nameof(HatchPitch), hatchPitch);
            // ハッチング太さ
            hatchWidth = HatchWidth;
            writer.WriteInt16(key + nameof(HatchWidth), hatchWidth);
            // 面要素色
            cgcolor = CGColor;
            // CGColor is always written, so Read's fallback to the pen color only applies to data
            // without this key.
            writer.WriteUInt32(key + nameof(CGColor), cgcolor);
            writer.WritePoint(key + nameof(BasePoint), BasePoint);
            writer.WriteVector(key + nameof(Normal), Normal);
            writer.WriteVector(key + nameof(Vector), Vector);
            heightA = HeightA;
            writer.WriteDouble(key + nameof(HeightA), heightA);
            heightB = HeightB;
            writer.WriteDouble(key + nameof(HeightB), heightB);
            heightLip = HeightLip;
            writer.WriteDouble(key + nameof(HeightLip), heightLip);
            thickness = Thickness;
            writer.WriteDouble(key + nameof(Thickness), thickness);
            depth = Depth;
            writer.WriteDouble(key + nameof(Depth), depth);
            haveBrokenLine = HaveBrokenLine;
            writer.WriteBoolean(key + nameof(HaveBrokenLine), haveBrokenLine);
            // The cut types go through WriteEnum and each angle follows its type, lower side
            // first, matching the order used in Read.
            CutTypeFlag cutTypeOfLower;          
            // 下面側のタイプ
            cutTypeOfLower = CutTypeOfLower;
            writer.WriteEnum(key + nameof(CutTypeOfLower), cutTypeOfLower);
            cutAngleOfLower = CutAngleOfLower;
            writer.WriteDouble(key + nameof(CutAngleOfLower), cutAngleOfLower);
            CutTypeFlag cutTypeOfUpper;
            // 上面側のタイプ
            cutTypeOfUpper = CutTypeOfUpper;
            writer.WriteEnum(key + nameof(CutTypeOfUpper), cutTypeOfUpper);
            cutAngleOfUpper = CutAngleOfUpper;
            writer.WriteDouble(key + nameof(CutAngleOfUpper), cutAngleOfUpper);
        }
    }
}
