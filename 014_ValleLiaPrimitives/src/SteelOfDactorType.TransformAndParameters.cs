/*
 * Implements the geometry, transform, query, style-parameter and comparison overrides of a
 * profiled steel primitive. The primitive is stored as a base point, a Normal/Vector direction
 * frame, the sizes HeightA, HeightB, HeightLip, Thickness and Depth, and a cut type and angle for
 * each of its lower and upper ends. Snap points come from the Edges point array, while
 * GetBoundingBox builds its own points with GetPoints and measures them against the plane through
 * BasePoint. Move, Rotate, Scale and Reverse change only stored fields. GetParameter and
 * SetParameter use the same keys, each formed by prefixing targetName to a field name.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using System;

namespace ValleLia.Primitives
{
    public partial class SteelOfDactorType : Primitive
    {
        #region 寸法テーブル
        #endregion


        #region 描画可能要素
        /// <summary>
        /// Registers snap targets: fourteen vertices of Edges, two midpoints, and a set of segments
        /// between Edges points. Indices up to 53 are read, so Edges must supply at least 54
        /// points.
        /// </summary>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            // 点配置
            PointArray p = Edges;

            // サーチ点の追加
            searchPoints.AddPrimitivePoint(p[17], drawingSurface);
            searchPoints.AddPrimitivePoint(p[18], drawingSurface);
            searchPoints.AddPrimitivePoint(p[4], drawingSurface);
            searchPoints.AddPrimitivePoint(p[3], drawingSurface);
            searchPoints.AddPrimitivePoint(p[16], drawingSurface);
            searchPoints.AddPrimitivePoint(p[15], drawingSurface);
            searchPoints.AddPrimitivePoint(p[1], drawingSurface);
            searchPoints.AddPrimitivePoint(p[2], drawingSurface);
            searchPoints.AddPrimitivePoint(p[14], drawingSurface);
            searchPoints.AddPrimitivePoint(p[0], drawingSurface);
            searchPoints.AddPrimitivePoint(p[19], drawingSurface);
            searchPoints.AddPrimitivePoint(p[5], drawingSurface);
            // Midpoints are the halved sum of two vertices; for p[15] = (0,0,0) and p[17] =
            // (0,100,0) the added point is (0,50,0).
            searchPoints.AddPrimitivePoint((p[15] + p[17]) * 0.5, drawingSurface);
            searchPoints.AddPrimitivePoint((p[1] + p[3]) * 0.5, drawingSurface);

            // The first eight segments form two closed four-point loops, 17-18-4-3 and 16-15-1-2.
            // The next four segments join their corresponding corners: 17 with 16, 18 with 15, 3
            // with 2 and 4 with 1.
            searchPoints.AddPrimitiveLine(p[17], p[18], drawingSurface);
            searchPoints.AddPrimitiveLine(p[18], p[4], drawingSurface);
            searchPoints.AddPrimitiveLine(p[4], p[3], drawingSurface);
            searchPoints.AddPrimitiveLine(p[3], p[17], drawingSurface);
            searchPoints.AddPrimitiveLine(p[16], p[15], drawingSurface);
            searchPoints.AddPrimitiveLine(p[15], p[1], drawingSurface);
            searchPoints.AddPrimitiveLine(p[1], p[2], drawingSurface);
            searchPoints.AddPrimitiveLine(p[2], p[16], drawingSurface);
            searchPoints.AddPrimitiveLine(p[17], p[16], drawingSurface);
            searchPoints.AddPrimitiveLine(p[18], p[15], drawingSurface);
            searchPoints.AddPrimitiveLine(p[3], p[2], drawingSurface);
            searchPoints.AddPrimitiveLine(p[4], p[1], drawingSurface);
            // Two more closed loops, 23-22-8-9 and 24-25-11-10. These loops are tied together by
            // the 23-24 and 9-10 segments added at the end.
            searchPoints.AddPrimitiveLine(p[23], p[22], drawingSurface);
            searchPoints.AddPrimitiveLine(p[22], p[8], drawingSurface);
            searchPoints.AddPrimitiveLine(p[8], p[9], drawingSurface);
            searchPoints.AddPrimitiveLine(p[9], p[23], drawingSurface);
            searchPoints.AddPrimitiveLine(p[24], p[25], drawingSurface);
            searchPoints.AddPrimitiveLine(p[25], p[11], drawingSurface);
            searchPoints.AddPrimitiveLine(p[11], p[10], drawingSurface);
            searchPoints.AddPrimitiveLine(p[10], p[24], drawingSurface);
            // Segments among points 53, 33, 48 and 28, including the 33-28 segment added last.
            searchPoints.AddPrimitiveLine(p[53], p[33], drawingSurface);
            searchPoints.AddPrimitiveLine(p[48], p[28], drawingSurface);
            searchPoints.AddPrimitiveLine(p[53], p[28], drawingSurface);
            searchPoints.AddPrimitiveLine(p[23], p[24], drawingSurface);
            searchPoints.AddPrimitiveLine(p[9], p[10], drawingSurface);
            searchPoints.AddPrimitiveLine(p[33], p[28], drawingSurface);
        }
        #endregion


        #region トランザクション命令
        /// <summary>
        /// Translation moves only BasePoint, because Normal and Vector are directions and a shift
        /// leaves them unchanged.
        /// </summary>
        public override void Move(Math.Point vector)
        {
            BasePoint += vector;
        }

        /// <summary>
        /// The matrix is applied to the base point and to both stored directions; the sizes and cut
        /// angles are left as they are.
        /// </summary>
        public override void Rotate(Math.Matrix mat)
        {
            BasePoint *= mat;
            Normal *= mat;
            Vector *= mat;
        }

        /// <summary>
        /// Scaling is about the origin, since BasePoint itself is multiplied; with scale 2, a
        /// BasePoint of (10,0,0) becomes (20,0,0) and a HeightA of 100 becomes 200. Directions and
        /// cut angles stay unchanged.
        /// </summary>
        public override void Scale(double scale)
        {
            BasePoint *= scale;
            HeightA *= scale;
            HeightB *= scale;
            HeightLip *= scale;
            Thickness *= scale;
            Depth *= scale;
        }

        public override void Reverse(bool x, bool y, bool z)
        {
            // With no axis selected the call does nothing, so the cut swap below only happens when
            // some axis is actually mirrored.
            if (x == true || y == true || z == true)
            {
                BasePoint.Reverse(x, y, z);
                Vector.Reverse(x, y, z);
                // Normal gets an argument-less Reverse before the per-axis one, unlike BasePoint
                // and Vector.
                Normal.Reverse();
                Normal.Reverse(x, y, z);
                // Lower and upper cut settings trade places with type and angle swapped together,
                // so each angle stays paired with its own type.
                Calc.Swap<SteelOfDactorType.CutTypeFlag>(ref CutTypeOfUpper, ref CutTypeOfLower);
                Calc.Swap<double>(ref CutAngleOfUpper, ref CutAngleOfLower);
            }
        }
        #endregion

        #region 問い合わせ命令
        /// <summary>
        /// Width and height come straight from HeightB and HeightA, while depth is measured from
        /// fresh points: the largest plane distance among points 1 to 4 plus the largest among
        /// points 15 to 18.
        /// </summary>
        public override Box GetBoundingBox()
        {
            Box bound = new Box();

            // grab zero plane 
            bound.Width = HeightB;
            bound.Height = HeightA;
            bound.Normal = Normal;
            bound.Vector = Vector;

            // マージンの計算
            PointArray arrayOfEdgeLeft = GetPoints(BasePoint, Normal, Vector, HeightA, HeightB, HeightLip, Thickness, Depth, CutTypeOfLower, CutAngleOfLower, CutTypeOfUpper, CutAngleOfUpper);
            // The reference plane passes through BasePoint with Normal as its normal, so distances
            // are measured along Normal.
            Plane plane = new Plane();
            plane.Point = BasePoint;
            plane.Normal = Normal;

            // Each maximum starts at 0.0, so a side whose distances are all zero or below
            // contributes nothing to the depth.
            int[] indexLeft = { 1, 2, 3, 4 };
            double left = 0.0;
            for (int i = 0; i < indexLeft.Length; i++)
            {
                Math.Point v = arrayOfEdgeLeft[indexLeft[i]];
                double tmp = plane.GetDistance(v);
                if (left < tmp)
                {
                    left = tmp;
                }
            }

            int[] indexRight = { 15, 16, 17, 18 };
            double right = 0.0;
            for (int i = 0; i < indexRight.Length; i++)
            {
                Math.Point v = arrayOfEdgeLeft[indexRight[i]];
                double tmp = plane.GetDistance(v);
                if (right < tmp)
                {
                    right = tmp;
                }
            }

            // 奥行設定
            bound.Depth = left + right;

            // 中心設定
            Math.Point vecNormal = Normal * left;
            // YVector supplies the frame's third direction, with half of HeightA taken along it,
            // just as half of HeightB is taken along Vector.
            Math.Point vecVector = Vector * HeightB / 2.0;
            Math.Point vecYVector = YVector * HeightA / 2.0;

            // The center is BasePoint shifted half a width along Vector, half a height against
            // YVector and left against Normal. With BasePoint at the origin, unit axes X, Y and Z,
            // HeightB 200, HeightA 100 and left 30, the center is (100,-50,-30).
            Math.Point center = BasePoint - vecYVector + vecVector - vecNormal;
            bound.Center = center;

            return bound;
        }
        #endregion

        #region スタイルボックス
        /// <summary>
        /// Writes the style attributes first, then the dimension fields, each under targetName
        /// followed by the field name; a targetName of "Left" gives keys such as "LeftHeightA".
        /// </summary>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            // 属性情報
            parameter.SetValue<short>(targetName + "PenColor", PenColor);
            parameter.SetValue<short>(targetName + "PenWidth", PenWidth);
            parameter.SetValue<short>(targetName + "PenPattern", PenPattern);
            parameter.SetValue<short>(targetName + "HatchStyle", HatchStyle);
            parameter.SetValue<float>(targetName + "HatchPitch", HatchPitch);
            parameter.SetValue<short>(targetName + "HatchWidth", HatchWidth);
            parameter.SetValue<uint>(targetName + "CGColor", CGColor);

            // 寸法情報
            parameter.SetValue<Math.Point>(targetName + "BasePoint", BasePoint);
            parameter.SetValue<Math.Point>(targetName + "Normal", Normal);
            parameter.SetValue<Math.Point>(targetName + "Vector", Vector);
            parameter.SetValue<double>(targetName + "HeightA", HeightA);
            parameter.SetValue<double>(targetName + "HeightB", HeightB);
            parameter.SetValue<double>(targetName + "HeightLip", HeightLip);
            parameter.SetValue<double>(targetName + "Thickness", Thickness);
            parameter.SetValue<double>(targetName + "Depth", Depth);
            parameter.SetValue<bool>(targetName + "HaveBrokenLine", HaveBrokenLine);
            parameter.SetValue<CutTypeFlag>(targetName + "CutTypeOfLower", CutTypeOfLower);
            parameter.SetValue<double>(targetName + "CutAngleOfLower", CutAngleOfLower);
            parameter.SetValue<CutTypeFlag>(targetName + "CutTypeOfUpper", CutTypeOfUpper);
            parameter.SetValue<double>(targetName + "CutAngleOfUpper", CutAngleOfUpper);
        }

        /// <summary>
        /// Reads the same keys back by ref straight into the fields; nothing is recomputed or
        /// checked after loading.
        /// </summary>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            // 属性情報
            parameter.GetValue(targetName + "PenColor", ref PenColor);
            parameter.GetValue(targetName + "PenWidth", ref PenWidth);
            parameter.GetValue(targetName + "PenPattern", ref PenPattern);
            parameter.GetValue(targetName + "HatchStyle", ref HatchStyle);
            parameter.GetValue(targetName + "HatchPitch", ref HatchPitch);
            parameter.GetValue(targetName + "HatchWidth", ref HatchWidth);
            parameter.GetValue(targetName + "CGColor", ref CGColor);

            // 寸法情報
            parameter.GetValue(targetName + "BasePoint", ref BasePoint);
            parameter.GetValue(targetName + "Normal", ref Normal);
            parameter.GetValue(targetName + "Vector", ref Vector);
            parameter.GetValue(targetName + "HeightA", ref HeightA);
            parameter.GetValue(targetName + "HeightB", ref HeightB);
            parameter.GetValue(targetName + "HeightLip", ref HeightLip);
            parameter.GetValue(targetName + "Thickness", ref Thickness);
            parameter.GetValue(targetName + "Depth", ref Depth);
            parameter.GetValue(targetName + "HaveBrokenLine", ref HaveBrokenLine);
            parameter.GetValue(targetName + "CutTypeOfLower", ref CutTypeOfLower);
            parameter.GetValue(targetName + "CutAngleOfLower", ref CutAngleOfLower);
            parameter.GetValue(targetName + "CutTypeOfUpper", ref CutTypeOfUpper);
            parameter.GetValue(targetName + "CutAngleOfUpper", ref CutAngleOfUpper);
        }

        /// <summary>
        /// Only the base point is exposed for point-driven parametric editing.
        /// </summary>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
            parameter.SetValue<Math.Point>(targetName + "BasePoint", BasePoint);
        }

        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
        {
            // The object directions are passed in X, Y, Z order: Vector, YVector, Normal.
            Math.Point[] objectAxis = new Math.Point[3] { Vector, YVector, Normal };

            // get nearnest axis
            ParameterAxis trueAxis = GetNearAxis(axis, vectorBaseAxis, objectAxis);

            // write parameter
            switch (trueAxis)
            {
                case ParameterAxis.X:
                    double x = HeightB;
                    parameter.SetValue<double>(targetName + "HeightB", x);
                    break;

                case ParameterAxis.Y:
                    double y = HeightA;
                    parameter.SetValue<double>(targetName + "HeightA", y);
                    break;

                case ParameterAxis.Z:
                    double z = Depth;
                    parameter.SetValue<double>(targetName + "Depth", z);
                    break;
            }
        }

        /// <summary>
        /// These style accessors read and write the same fields that GetParameter and SetParameter
        /// carry, without any range checks.
        /// </summary>
        public override short GetPenColor()
        {
            return PenColor;
        }

        public override short GetPenWidth()
        {
            return PenWidth;
        }

        public override short GetPenPattern()
        {
            return PenPattern;
        }

        public override short GetHatchStyle()
        {
            return HatchStyle;
        }

        public override float GetHatchPitch()
        {
            return HatchPitch;
        }

        public override short GetHatchWidth()
        {
            return HatchWidth;
        }

        public override uint GetCGColor()
        {
            return CGColor;
        }

        public override void SetPenColor(short penColor)
        {
            PenColor = penColor;
        }

        public override void SetPenWidth(short penWidth)
        {
            PenWidth = penWidth;
        }

        public override void SetPenPattern(short penPattern)
        {
            PenPattern = penPattern;
        }

        public override void SetHatchStyle(short hatchStyle)
        {
            HatchStyle = hatchStyle;
        }

        public override void SetHatchPitch(float hatchPitch)
        {
            HatchPitch = hatchPitch;
        }

        public override void SetHatchWidth(short hatchWidth)
        {
            HatchWidth = hatchWidth;
        }

        public override void SetCGColor(uint cgColor)
        {
            CGColor = cgColor;
        }
        #endregion

        #region Ifcオブジェクトの形状中の親オブジェクトかどうかを判定する命令である。
        public override bool IsIfcSweptShape()
        {
            // クリッピングの指定が無い場合
            if (0 == this.CutAngleOfLower && 0 == this.CutAngleOfUpper)
            {
                return true;
            }
            return false;
        }

        public override bool IsIfcSurfaceModelShape()
        {
            // Any one size below 0.1 selects the surface-model form; for example, a Thickness of
            // 0.05 returns true even when every other size is large.
            if (this.HeightA < 0.1 ||
                this.HeightB < 0.1 ||
                this.HeightLip < 0.1 ||
                this.Thickness < 0.1 ||
                this.Depth < 0.1)
                return true;

            return false;
        }
        #endregion

        #region 基点を返却するメソッドである。
        /// <summary>
        /// 基点を返却するメソッドである。
        /// </summary>
        public override Math.Point GetBasePoint()
        {
            return this.BasePoint;
        }
        #endregion

        #region 判定命令
        public override bool IsNear(Primitive primitive, double epsilon)
        {
            // A primitive of any other type never matches, whatever its geometry.
            SteelOfDactorType value = primitive as SteelOfDactorType;
            if (value == null) return false;
            if (!this.BasePoint.IsNear(value.BasePoint, epsilon)) return false;
            if (!this.Normal.IsNear(value.Normal, epsilon)) return false;
            if (!this.Vector.IsNear(value.Vector, epsilon)) return false;
            if (!Calc.IsNearValue(this.HeightA, value.HeightA, epsilon)) return false;
            if (!Calc.IsNearValue(this.HeightB, value.HeightB, epsilon)) return false;
            if (!Calc.IsNearValue(this.HeightLip, value.HeightLip, epsilon)) return false;
            if (!Calc.IsNearValue(this.Thickness, value.Thickness, epsilon)) return false;
            if (!Calc.IsNearValue(this.Depth, value.Depth, epsilon)) return false;

            SteelOfDactorType.CutTypeFlag cutTypeOfLowerA = this.CutTypeOfLower;
            SteelOfDactorType.CutTypeFlag cutTypeOfLowerB = value.CutTypeOfLower;
            if (cutTypeOfLowerA != cutTypeOfLowerB) return false;
            // The cut angle is compared only when the cut type is not None. Two ends with type
            // None therefore match even if their stored angles differ.
            if (cutTypeOfLowerA != SteelOfDactorType.CutTypeFlag.None)
            {
                if (!Calc.IsNearValue(this.CutAngleOfLower, value.CutAngleOfLower, epsilon)) return false;
            }

            SteelOfDactorType.CutTypeFlag cutTypeOfUpperA = this.CutTypeOfUpper;
            SteelOfDactorType.CutTypeFlag cutTypeOfUpperB = value.CutTypeOfUpper;
            if (cutTypeOfUpperA != cutTypeOfUpperB) return false;
            if (cutTypeOfUpperA != SteelOfDactorType.CutTypeFlag.None)
            {
                if (!Calc.IsNearValue(this.CutAngleOfUpper, value.CutAngleOfUpper, epsilon)) return false;
            }

            return true;
        }
        #endregion
    }
}
