using System;

namespace ValleLia.Math
{
    /// <summary>
    /// 3×3 transformation matrix.
    /// </summary>
    [Serializable]
    public struct Matrix
    {
        double m11, m12, m13;
        double m21, m22, m23;
        double m31, m32, m33;

        /// <summary>
        /// The determinant of the matrix is calculated and returned.
        /// </summary>
        public double Determinant
        {
            get {
                double val21 = m21;
                double val32 = m32;
                double val13 = m13;
                double val22 = m22;
                double val11 = m11;
                double val33 = m33;
                double val12 = m12;
                double val31 = m31;
                double val23 = m23;
                // This is the cofactor expansion, rearranged. For Identity, it gives 1.
                return val21*val32*val13 + val11*val22*val33 + val12*val23*val31
                    - val31*val22*val13 - val12*val21*val33 - val11*val32*val23;
            }
        }

        /// <summary>
        /// An identity matrix is created and returned.
        /// </summary>
        public static Matrix Identity
        {
            get {
                Matrix r = new Matrix();
                r.m11 = 1.0;
                r.m12 = 0.0;
                r.m13 = 0.0;
                r.m21 = 0.0;
                r.m22 = 1.0;
                r.m23 = 0.0;
                r.m31 = 0.0;
                r.m32 = 0.0;
                r.m33 = 1.0;
                return r;
            }
        }

        /// <summary>
        /// A zero matrix is created and returned.
        /// </summary>
        public static Matrix Zero
        {
            get {
                Matrix r = new Matrix();
                r.m11 = 0.0;
                r.m12 = 0.0;
                r.m13 = 0.0;
                r.m21 = 0.0;
                r.m22 = 0.0;
                r.m23 = 0.0;
                r.m31 = 0.0;
                r.m32 = 0.0;
                r.m33 = 0.0;
                return r;
            }
        }

        /// <summary>
        /// A rotation matrix which rotates around the X-axis by the specified angle is created and returned.
        /// </summary>
        /// <param name="angle">rotation angle around the X-axis (degree).</param>
        /// <returns>rotation matrix.</returns>
        public static Matrix RotationX(double angle)
        {
            // Degrees are converted to radians. For example, 90 gives π/2, cos ≈ 0 (about 6e-17,
            // not exactly 0) and sin = 1.
            angle = angle / 180 * System.Math.PI;
            double cos = System.Math.Cos(angle);
            double sin = System.Math.Sin(angle);
            Matrix r = new Matrix();
            r.m11 = 1.0;
            r.m12 = 0.0;
            r.m13 = 0.0;
            r.m21 = 0.0;
            // This is a right-handed rotation: with angle 90, the Y axis (0,1,0) maps to (0,0,1).
            r.m22 = cos;
            r.m23 = -sin;
            r.m31 = 0.0;
            r.m32 = sin;
            r.m33 = cos;
            return r;
        }

        /// <summary>
        /// A rotation matrix which rotates around the Y-axis by the specified angle is created and returned.
        /// </summary>
        /// <param name="angle">rotation angle around the Y-axis (degree).</param>
        /// <returns>rotation matrix.</returns>
        public static Matrix RotationY(double angle)
        {
            angle = angle / 180 * System.Math.PI;
            double cos = System.Math.Cos(angle);
            double sin = System.Math.Sin(angle);
            Matrix r = new Matrix();
            r.m11 = cos;
            r.m12 = 0.0;
            r.m13 = sin;
            r.m21 = 0.0;
            r.m22 = 1.0;
            r.m23 = 0.0;
            r.m31 = -sin;
            r.m32 = 0.0;
            r.m33 = cos;
            return r;
        }

        /// <summary>
        /// A rotation matrix which rotates around the Z-axis by the specified angle is created and returned.
        /// </summary>
        /// <param name="angle">rotation angle around the Z-axis (degree).</param>
        /// <returns>rotation matrix.</returns>
        public static Matrix RotationZ(double angle)
        {
            angle = angle / 180 * System.Math.PI;
            double cos = System.Math.Cos(angle);
            double sin = System.Math.Sin(angle);
            Matrix r = new Matrix();
            r.m11 = cos;
            r.m12 = -sin;
            r.m13 = 0.0;
            r.m21 = sin;
            r.m22 = cos;
            r.m23 = 0.0;
            r.m31 = 0.0;
            r.m32 = 0.0;
            r.m33 = 1.0;
            return r;
        }

        /// <summary>
        /// A rotation matrix which rotates around the vector axis by the specified angle is created and returned.
        /// </summary>
        /// <param name="vector">rotation axis.</param>
        /// <param name="angle">rotation angle (degree).</param>
        /// <returns>rotation matrix.</returns>
        public static Matrix RotationV(Point vector, double angle)
        {
            angle = angle / 180 * System.Math.PI;
            double cos = System.Math.Cos(angle);
            double sin = System.Math.Sin(angle);
            Matrix r = new Matrix();
            // This is the axis-angle (Rodrigues) form. The axis is not normalised here, so a
            // vector that is not unit length gives a matrix that also scales and shears.
            double x = vector.X;
            double oneMinusCos = 1.0 - cos;
            r.m11 = x*x*oneMinusCos + cos;
            double y = vector.Y;
            double xyOneMinusCos = y*x*oneMinusCos;
            double z = vector.Z;
            double zSin = z*sin;
            r.m12 = xyOneMinusCos - zSin;
            double zxOneMinusCos = z*x*oneMinusCos;
            double ySin = y*sin;
            r.m13 = zxOneMinusCos + ySin;
            r.m21 = xyOneMinusCos + zSin;
            r.m22 = y*y*oneMinusCos + cos;
            double yzOneMinusCos = y*z*oneMinusCos;
            double xSin = x*sin;
            r.m23 = yzOneMinusCos - xSin;
            r.m31 = zxOneMinusCos - ySin;
            r.m32 = xSin + yzOneMinusCos;
            r.m33 = z*z*oneMinusCos + cos;
            return r;
        }

        /// <summary>
        /// A rotation matrix that rotates a plane with planeNormal1 as the normal to a plane with planeNormal2 as the normal
        /// </summary>
        /// <param name="planeNormal1">plane normal 1.</param>
        /// <param name="planeNormal2">plane normal 2.</param>
        /// <returns>rotation matrix.</returns>
        public static Matrix RotationPlane(Point planeNormal1, Point planeNormal2)
        {
            Matrix rot = new Matrix();
            // The components of the cross product are used directly as angles in degrees, in the
            // order Z, then X, then -Z.
            Point xyz = Point.Cross(planeNormal2, planeNormal1);
            rot = RotationZ(xyz.X);
            Matrix x = RotationX(xyz.Y);
            // This is matrix multiplication, so order matters: the result is Z(x)·X(y)·Z(-z).
            rot = rot*x;
            Matrix z = RotationZ(-xyz.Z);
            rot = rot*z;

            return rot;
        }

        /// <summary>
        /// Matrix is created with the plane vector.
        /// </summary>
        /// <param name="planeNormal">plane normal vector.</param>
        /// <param name="planeVector">plane vector.</param>
        /// <returns>plane matrix.</returns>
        public static Matrix ToPlane(Point planeNormal, Point planeVector)
        {
            Matrix rot = new Matrix();
            // The rows are the plane vector, normal × vector, and the normal. The result is
            // orthonormal only when both inputs are unit length and perpendicular.
            Point cross = Point.Cross(planeNormal, planeVector);

            rot.m11 = planeVector.X;
            rot.m12 = planeVector.Y;
            rot.m13 = planeVector.Z;

            rot.m21 = cross.X;
            rot.m22 = cross.Y;
            rot.m23 = cross.Z;

            rot.m31 = planeNormal.X;
            rot.m32 = planeNormal.Y;
            rot.m33 = planeNormal.Z;
            return rot;
        }

        /// <summary>
        /// Inverse matrix for Matrix.ToPlane().
        /// </summary>
        /// <param name="planeNormal">plane normal vector.</param>
        /// <param name="planeVector">plane vector.</param>
        /// <returns>plane matrix.</returns>
        public static Matrix FromPlane(Point planeNormal, Point planeVector)
        {
            Matrix rot = new Matrix();
            // This is the transpose of ToPlane, so it inverts ToPlane only when the ToPlane matrix
            // is orthonormal.
            Point cross = Point.Cross(planeNormal, planeVector);

            rot.m11 = planeVector.X;
            rot.m12 = cross.X;
            rot.m13 = planeNormal.X;

            rot.m21 = planeVector.Y;
            rot.m22 = cross.Y;
            rot.m23 = planeNormal.Y;

            rot.m31 = planeVector.Z;
            rot.m32 = cross.Z;
            rot.m33 = planeNormal.Z;
            return rot;
        }

        /// <summary>
        /// Two matrices are added.
        /// </summary>
        /// <param name="mat1">matrix.</param>
        /// <param name="mat2">matrix.</param>
        /// <returns>mat1 + mat2.</returns>
        public static Matrix operator +(Matrix mat1, Matrix mat2)
        {
            Matrix result = new Matrix();
            result.m11 = mat1.m11 + mat2.m11;
            result.m12 = mat1.m12 + mat2.m12;
            result.m13 = mat1.m13 + mat2.m13;
            result.m21 = mat1.m21 + mat2.m21;
            result.m22 = mat1.m22 + mat2.m22;
            result.m23 = mat1.m23 + mat2.m23;
            result.m31 = mat1.m31 + mat2.m31;
            result.m32 = mat1.m32 + mat2.m32;
            result.m33 = mat1.m33 + mat2.m33;
            return result;
        }

        /// <summary>
        /// Two matrices are subtracted.
        /// </summary>
        /// <param name="mat1">matrix.</param>
        /// <param name="mat2">matrix.</param>
        /// <returns>mat1 - mat2.</returns>
        public static Matrix operator -(Matrix mat1, Matrix mat2)
        {
            Matrix result = new Matrix();
            result.m11 = mat1.m11 - mat2.m11;
            result.m12 = mat1.m12 - mat2.m12;
            result.m13 = mat1.m13 - mat2.m13;
            result.m21 = mat1.m21 - mat2.m21;
            result.m22 = mat1.m22 - mat2.m22;
            result.m23 = mat1.m23 - mat2.m23;
            result.m31 = mat1.m31 - mat2.m31;
            result.m32 = mat1.m32 - mat2.m32;
            result.m33 = mat1.m33 - mat2.m33;
            return result;
        }

        /// <summary>
        /// Returns the result of the multiplication of two matrices.
        /// </summary>
        /// <param name="mat1">matrix.</param>
        /// <param name="mat2">matrix.</param>
        /// <returns>mat1 * mat2.</returns>
        public static Matrix operator *(Matrix mat1, Matrix mat2)
        {
            // The product is computed into a new value, so mat1 and mat2 can be the same matrix.
            Matrix result = new Matrix();
            double b21 = mat2.m21;
            double a12 = mat1.m12;
            double a11 = mat1.m11;
            double b11 = mat2.m11;
            double b31 = mat2.m31;
            double a13 = mat1.m13;
            result.m11 = b11*a11 + a12*b21 + a13*b31;
            double b22 = mat2.m22;
            double b12 = mat2.m12;
            double b32 = mat2.m32;
            result.m12 = b12*a11 + b22*a12 + b32*a13;
            double b23 = mat2.m23;
            double b13 = mat2.m13;
            double b33 = mat2.m33;
            result.m13 = b13*a11 + b23*a12 + b33*a13;
            double a22 = mat1.m22;
            double a21 = mat1.m21;
            double a23 = mat1.m23;
            result.m21 = a21*b11 + a22*b21 + a23*b31;
            result.m22 = a21*b12 + a22*b22 + a23*b32;
            result.m23 = a21*b13 + a22*b23 + a23*b33;
            double a32 = mat1.m32;
            double a31 = mat1.m31;
            double a33 = mat1.m33;
            result.m31 = a31*b11 + a32*b21 + a33*b31;
            result.m32 = a31*b12 + a32*b22 + a33*b32;
            result.m33 = a31*b13 + a32*b23 + a33*b33;
            return result;
        }

        /// <summary>
        /// The specified matrix is added to this matrix.
        /// </summary>
        /// <param name="mat">matrix.</param>
        public void op_AdditionAssignment(Matrix mat)
        {
            this.m11 += mat.m11;
            this.m12 += mat.m12;
            this.m13 += mat.m13;
            this.m21 += mat.m21;
            this.m22 += mat.m22;
            this.m23 += mat.m23;
            this.m31 += mat.m31;
            this.m32 += mat.m32;
            this.m33 += mat.m33;
        }

        /// <summary>
        /// The specified matrix is subtracted from this matrix.
        /// </summary>
        /// <param name="mat">matrix.</param>
        public void op_SubtractionAssignment(Matrix mat)
        {
            this.m11 -= mat.m11;
            this.m12 -= mat.m12;
            this.m13 -= mat.m13;
            this.m21 -= mat.m21;
            this.m22 -= mat.m22;
            this.m23 -= mat.m23;
            this.m31 -= mat.m31;
            this.m32 -= mat.m32;
            this.m33 -= mat.m33;
        }

        /// <summary>
        /// This matrix is replaced by the product of this matrix and the specified matrix.
        /// </summary>
        /// <param name="mat">matrix.</param>
        public void op_MultiplicationAssignment(Matrix mat)
        {
            // Because this is a struct, assigning to this replaces all nine fields of the caller's
            // copy in place.
            this = this*mat;
        }

        /// <summary>
        /// The specified point is transformed using this matrix.
        /// </summary>
        /// <param name="p">point.</param>
        /// <returns>transformed point.</returns>
        public PointF MultiplyTo(PointF p)
        {
            float x = p.X;
            float y = p.Y;
            float z = p.Z;
            PointF result;
            // The elements are rounded to float before multiplying, then widened to double for the
            // sum. The result can differ slightly from the double overload even for the same
            // inputs.
            result.X = (float)((double)(float)m11*(double)x + (double)(float)m12*(double)y + (double)(float)m13*(double)z);
            result.Y = (float)((double)(float)m21*(double)x + (double)(float)m22*(double)y + (double)(float)m23*(double)z);
            result.Z = (float)((double)(float)m31*(double)x + (double)(float)m32*(double)y + (double)(float)m33*(double)z);
            return result;
        }

        /// <summary>
        /// The specified point is transformed using this matrix.
        /// </summary>
        /// <param name="p">point.</param>
        /// <returns>transformed point.</returns>
        public Point MultiplyTo(Point p)
        {
            double x = p.X;
            double y = p.Y;
            double z = p.Z;
            Point result;
            result.X = m11*x + m12*y + m13*z;
            result.Y = m21*x + m22*y + m23*z;
            result.Z = m31*x + m32*y + m33*z;
            return result;
        }

        /// <summary>
        /// The inverse matrix of this matrix is created and returned.
        /// </summary>
        /// <returns>inverse matrix.</returns>
        /// <summary>~m は m.Inverse()</summary>
        public static Matrix operator ~(Matrix mat) { return mat.Inverse(); }

        public Matrix Inverse()
        {
            // The determinant is not checked. A singular matrix divides by zero, and the elements
            // become Infinity or NaN with no exception raised.
            double determinant = this.Determinant;
            double m33 = this.m33;
            double m22 = this.m22;
            double m32 = this.m32;
            double m23 = this.m23;
            Matrix result = new Matrix();
            // Each element is a cofactor, transposed (the adjugate), divided by the determinant.
            // For Scale(2,4,5), det = 40 and m11 = 4·5/40 = 0.5.
            result.m11 = (m22*m33 - m23*m32)/determinant;
            double m13 = this.m13;
            double m12 = this.m12;
            result.m12 = (m13*m32 - m12*m33)/determinant;
            result.m13 = (m12*m23 - m13*m22)/determinant;
            double m31 = this.m31;
            double m21 = this.m21;
            result.m21 = (m31*m23 - m21*m33)/determinant;
            double m11 = this.m11;
            result.m22 = (m11*m33 - m31*m13)/determinant;
            result.m23 = (m21*m13 - m11*m23)/determinant;
            result.m31 = (m21*m32 - m31*m22)/determinant;
            result.m32 = (m31*m12 - m11*m32)/determinant;
            result.m33 = (m11*m22 - m21*m12)/determinant;
            return result;
        }

        /// <summary>
        /// Rotation angle of each axis is obtained.
        /// Rotate in the order of Z -> X -> Y.
        /// </summary>
        /// <param name="zv">Z-axis vector.</param>
        /// <param name="angleZ">angleZ rotation angle around the Z-axis (degree).</param>
        /// <param name="xv">X-axis vector.</param>
        /// <param name="angleX">angleX rotation angle around the X-axis (degree).</param>
        /// <param name="yv">Y-axis vector.</param>
        /// <param name="angleY">angleY rotation angle around the Y-axis (degree).</param>
        public void AnalyzeRotationZXY(ref Point zv, ref double angleZ, ref Point xv, ref double angleX, ref Point yv, ref double angleY)
        {
            // When m32 is within 1e-6 of ±1, X is at ±90°, and Y and Z are no longer separate
            // (gimbal lock). Y is set to 0, and the whole remaining rotation goes into Z, taken
            // from m21 and m11.
            if(System.Math.Abs(m32 - 1.0) < 1e-6) {
                // Singular point
                angleX = System.Math.PI/2.0;
                angleY = 0;
                angleZ = System.Math.Atan2(m21, m11);
            }
            else if(System.Math.Abs(m32 + 1.0) < 1e-6) {
                // Singular point
                angleX = -System.Math.PI/2.0;
                angleY = 0;
                angleZ = System.Math.Atan2(m21, m11);
            }
            else {
                // For a Z·X·Y product, m32 = sin(angleX). Asin returns angleX in [-90°, 90°], so
                // every decomposition comes out with X in that range.
                angleX = System.Math.Asin(m32);
                // Atan2 picks the quadrant, so angleY and angleZ fall in (-180°, 180°].
                angleY = System.Math.Atan2(-m31, m33);
                angleZ = System.Math.Atan2(-m12, m22);
            }
            angleZ = angleZ/System.Math.PI*180; // Converted rotation angle around Z-axis (degree)
            angleX = angleX/System.Math.PI*180; // Converted rotation angle around X-axis (degree）
            angleY = angleY/System.Math.PI*180; // Converted rotation angle around Y-axis (degree)
            // These reference vectors are recomputed from the angles, not read from the matrix. zv
            // stays the unrotated Z axis, xv is X turned about zv, and yv is turned about zv and
            // then about the rotated xv.
            Point zAxis = Point.ZVector;
            zv = zAxis; // Vector after rotation of Z-axis
            Point xAxis = Point.XVector;
            xv = xAxis; // For reference, Vector after rotation of X-axis
            xv.RotateV(zv, angleZ);
            Point yAxis = Point.YVector;
            yv = yAxis; // For reference, Vector after rotation of Y-axis
            yv.RotateV(zv, angleZ);
            yv.RotateV(xv, angleX);
        }

        /// <summary>
        /// If all values for each element of the two matrices are nearly equal, it returns true.
        /// </summary>
        /// <param name="mat">matrix.</param>
        /// <param name="epsilon">tolerance.</param>
        /// <returns>equal?</returns>
        public bool IsEqual(Matrix mat, double epsilon)
        {
            // Every element must be within epsilon of the other matrix. The comparison stops at
            // the first element that differs.
            return Calc.IsNearValue(this.m11, mat.m11, epsilon)
                   && Calc.IsNearValue(this.m12, mat.m12, epsilon)
                   && Calc.IsNearValue(this.m13, mat.m13, epsilon)
                   && Calc.IsNearValue(this.m21, mat.m21, epsilon)
                   && Calc.IsNearValue(this.m22, mat.m22, epsilon)
                   && Calc.IsNearValue(this.m23, mat.m23, epsilon)
                   && Calc.IsNearValue(this.m31, mat.m31, epsilon)
                   && Calc.IsNearValue(this.m32, mat.m32, epsilon)
                   && Calc.IsNearValue(this.m33, mat.m33, epsilon)
                ;
        }

        /// <summary>
        /// A scaling matrix is created and returned.
        /// </summary>
        /// <param name="scaleX">scale factor for the in-axis direction.</param>
        /// <param name="scaleY">scale factor for the in-axis direction.</param>
        /// <param name="scaleZ">scale factor for the in-axis direction.</param>
        /// <returns>scaling matrix.</returns>
        public static Matrix Scale(double scaleX, double scaleY, double scaleZ)
        {
            // This starts from Identity so that the off-diagonal elements are zero. Only the
            // diagonal carries the scale factors.
            Matrix result = Matrix.Identity;
            result.m11 = scaleX;
            result.m22 = scaleY;
            result.m33 = scaleZ;
            return result;
        }

        /// <summary>
        /// A string representation is created and returned.
        /// </summary>
        /// <returns>string representation.</returns>
        public override string ToString()
        {
            // ToString uses the current culture. Where the decimal separator is a comma, the
            // output has more than nine comma-separated parts, and TryParse then rejects it.
            return m11.ToString() + "," + m12.ToString() + "," + m13.ToString() + ","
                   + m21.ToString() + "," + m22.ToString() + "," + m23.ToString() + ","
                   + m31.ToString() + "," + m32.ToString() + "," + m33.ToString();
        }

        /// <summary>
        /// A conversion is made from the string representation of a matrix to a matrix.
        /// </summary>
        /// <param name="str">string representation.</param>
        /// <returns>matrix.</returns>
        public static Matrix Parse(string str)
        {
            // Parse starts from Identity, so a null, empty or malformed string returns Identity
            // rather than throwing an exception.
            Matrix r = Identity;
            TryParse(str, ref r);
            return r;
        }

        /// <summary>
        /// A conversion is made from the string representation of a matrix to a matrix.
        /// If the conversion is successful, it returns true.
        /// </summary> 
        /// <param name="str">string representation</param>
        /// <param name="mat">matrix</param>
        /// <returns>success?</returns>
        public static bool TryParse(string str, ref Matrix mat)
        {
            // On failure, mat is left exactly as passed in, so callers can set their own default
            // beforehand.
            if(string.IsNullOrEmpty(str) == true) {
                return false;
            }
            string[] array = str.Split(',');
            // Exactly nine parts, in row order from m11 to m33, matching ToString and
            // GetValueArray. A trailing comma or an extra value fails the check.
            if(array != null && array.Length == 9) {
                mat.m11 = StringConvert.ToDouble(array[0]);
                mat.m12 = StringConvert.ToDouble(array[1]);
                mat.m13 = StringConvert.ToDouble(array[2]);
                mat.m21 = StringConvert.ToDouble(array[3]);
                mat.m22 = StringConvert.ToDouble(array[4]);
                mat.m23 = StringConvert.ToDouble(array[5]);
                mat.m31 = StringConvert.ToDouble(array[6]);
                mat.m32 = StringConvert.ToDouble(array[7]);
                mat.m33 = StringConvert.ToDouble(array[8]);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Matrix elements are returned as an array of 9 elements.
        /// </summary>
        /// <returns>array of values of the matrix.</returns>
        public double[] GetValueArray()
        {
            // The array is in row-major order, the same order that ToString writes and TryParse
            // reads.
            return new double[9] {
                m11, m12, m13,
                m21, m22, m23,
                m31, m32, m33
            };
        }

        /// <summary>
        /// High-speed execution of matrix rotation in Jacobi transformation.
        /// </summary>
        /// <param name="c">cos part of Jacobi transformation.</param>
        /// <param name="s">sin part of Jacobi transformation.</param>
        /// <param name="App">matrix.</param>
        /// <param name="Apq">matrix.</param>
        /// <param name="Aqq">matrix.</param>
        /// <param name="v0p">matrix.</param>
        /// <param name="v1p">matrix.</param>
        /// <param name="v2p">matrix.</param>
        /// <param name="v0q">matrix.</param>
        /// <param name="v1q">matrix.</param>
        /// <param name="v2q">matrix.</param>
        public unsafe static void JacobiRotate(double c, double s, double* App, double* Apq, double* Aqq, double* v0p, double* v1p, double* v2p, double* v0q, double* v1q, double* v2q)
        {
            // One Jacobi step: with c = cos θ and s = sin θ, the p,q block of a symmetric matrix
            // is rotated, and the same rotation is applied to columns p and q of the eigenvector
            // matrix. A caller usually picks c and s so that the new Apq becomes zero.
            double app = *App;
            double apq = *Apq;
            double aqq = *Aqq;
            double cc = c*c;
            double ss = s*s;
            // The 2·s·c·apq term is added to one diagonal and subtracted from the other, so App +
            // Aqq is kept (the trace is invariant).
            double twoSCApq = s*2.0*c*apq;
            *App = cc*app - twoSCApq + ss*aqq;
            *Aqq = ss*app + twoSCApq + cc*aqq;
            *Apq = (app - aqq)*(c*s) + (cc - ss)*apq;

            // The old p value is kept so that the q update uses the value from before the
            // rotation, not the value already overwritten.
            double v0pOld = *v0p;
            double v0qOld = *v0q;
            *v0p = v0pOld*c - v0qOld*s;
            *v0q = v0qOld*c + v0pOld*s;

            double v1pOld = *v1p;
            double v1qOld = *v1q;
            *v1p = v1pOld*c - v1qOld*s;
            *v1q = v1qOld*c + v1pOld*s;

            double v2pOld = *v2p;
            double v2qOld = *v2q;
            *v2p = v2pOld*c - v2qOld*s;
            *v2q = v2qOld*c + v2pOld*s;
        }
    }
}
