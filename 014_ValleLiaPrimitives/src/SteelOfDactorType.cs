/*
 * Describes a steel section as a 3D primitive: pen and hatch fields, a placement frame from
 * BasePoint, Normal and Vector, section sizes, and a cut type and angle at each end. The derived
 * properties read these fields on every call and keep no state of their own, so later changes to
 * the fields show up in the next read.
 */
using System;
using System.Xml.Serialization;
using ValleLia.Math;
using ValleLia.Shading;

namespace ValleLia.Primitives
{
    [Serializable()]
    public partial class SteelOfDactorType : Primitive
    {
        public Int16 PenColor;
        public Int16 PenWidth;
        public Int16 PenPattern;
        public Int16 HatchStyle;
        public float HatchPitch;
        public Int16 HatchWidth;
        public UInt32 CGColor;

        public Math.Point BasePoint;
        public Math.Point Normal;
        public Math.Point Vector;
        public Math.Point YVector
        {
            get
            {
                // The cross product is perpendicular to both Normal and Vector, and its length is
                // the product of their lengths times the sine of the angle between them.
                Math.Point y = Math.Point.Cross(Normal, Vector);
                GC.KeepAlive(this);
                return y;
            }
        }
        public Double HeightA;
        public Double HeightB;
        public Double HeightLip;
        public Double Thickness;
        public Double Depth;
        public Boolean HaveBrokenLine;
        public const Int16 BrokenLinePenPattern = 2;
        public enum CutTypeFlag
        {
            None,
            All,
            Cut,
            Trim,
            Half,
            // the cut sides that SteelOfDactorType.TransformAndParameters names, with its numbers
            Left = 1,
            Right = 2,
            Top = 3,
            Bottom = 4,
        };
        /// <summary>
        /// Zero converts to None, so neither end is cut by default.
        /// </summary>
        public CutTypeFlag CutTypeOfLower = 0;
        public Double CutAngleOfLower;
        public CutTypeFlag CutTypeOfUpper = 0;
        public Double CutAngleOfUpper;
        public Math.Point CenterOfLower
        {
            get
            {
                Math.Point t0 = Normal * (Depth * 0.5);
                Math.Point t1 = YVector * (HeightA * 0.5);
                // Example with unit axes: HeightA 100, HeightB 50 and Depth 20 move the point +25
                // along Vector, −50 along YVector and −10 along Normal.
                Math.Point v1 = Vector * (HeightB * 0.5) - t1 - t0;
                Math.Point p = BasePoint + v1;
                GC.KeepAlive(this);
                return p;
            }
        }

        public Math.Rectangle ShapeOfLower
        {
            get
            {
                // HeightA is used as the height and HeightB as the width, which matches the
                // offsets used by CenterOfLower.
                Math.Rectangle r = new Math.Rectangle();
                r.Normal = Normal;
                r.Vector = Vector;
                Math.Point c = CenterOfLower;
                r.Center = c;
                r.Height = HeightA;
                r.Width = HeightB;
                return r;
            }
        }

        public const Int16 SideIndexCount = 2 * 7;
        public const Int16 OtherSideIndexOffset = 14;
        public const Int16 CutAxisIndexOffset = 2 * 7 + 2 * 7;
        public const Int16 CutAxisIndexCount = 2 * 10;
        /// <summary>
        /// These work out to 14, 14, 28, 20 and 48, which gives the ranges 0–13, 14–27, 28–47 and
        /// then 48 onward.
        /// </summary>
        public const Int16 OtherSideCutAxisIndexOffset = 2 * SideIndexCount + CutAxisIndexCount;

        private static Math.Point Cutting(Math.Point p1, Math.Point p2, Math.Point normal, Double angle)
        {
            // The offset is the distance from p1 to p2 times the tangent of the angle, so at 45
            // degrees with a unit normal, a distance of 10 moves p1 by 10.
            Math.Point d = normal * (p2.Distance(p1))
                * System.Math.Tan(Angle.ToRadian(angle));
            return p1 + d;
        }

        public PointArray Edges
        {
            get
            {
                // Every geometry and cut field is passed, but the pen and hatch fields are not.
                PointArray r = GetPoints(
                     BasePoint,
                     Normal,
                     Vector,
                     HeightA,
                     HeightB,
                     HeightLip,
                     Thickness,
                     Depth,
                     CutTypeOfLower,
                     CutAngleOfLower,
                     CutTypeOfUpper,
                     CutAngleOfUpper);
                GC.KeepAlive(this);
                return r;
            }
        }

        public override Boolean Is2D
        {
            get
            {
                return false;
            }
        }

        public const double LipAngle = 60;
    }
}
