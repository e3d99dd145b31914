/*
 * Describes a solid H-shaped steel member placed by a base point, a Normal and a Vector. It has
 * pen and hatch fields for drawing and separate cut settings for its lower and upper ends. Derived
 * geometry is computed on every read rather than stored: YVector comes from Normal and Vector,
 * CenterOfLower builds on YVector, and the two lower-shape properties build on CenterOfLower.
 * Edges passes every dimension and both ends' cut settings to GetPoints. The six face-plane
 * properties each call Edges again and pick fixed indices from its result, so they depend on the
 * point order GetPoints returns.
 */
using System;
using ValleLia.Shading;
using ValleLia.Math;

namespace ValleLia.Primitives
{
	[Serializable]
	public partial class SteelOfHType : Primitive
	{
        public override bool Is2D => false;
        public short PenColor;
		public short PenWidth;
		public short PenPattern;
		public short HatchStyle;
		public float HatchPitch;
		public short HatchWidth;
		public uint CGColor;
		public Math.Point BasePoint;
		public Math.Point Normal;
		public Math.Point Vector;
        /// <summary>
        /// Perpendicular to both Normal and Vector, and of unit length only when those two are
        /// perpendicular unit vectors. Example: Normal (0,0,1) and Vector (1,0,0) give (0,1,0).
        /// </summary>
        public Math.Point YVector
        {
            get
            {
                Math.Point yv = Math.Point.Cross(Normal, Vector);

                GC.KeepAlive(this);
                return yv;
            }
        }
		public double HeightA;
		public double HeightB;
		public double ThicknessA;
		public double ThicknessB;
        public double Depth;
        public bool HaveBrokenLine;
        public const short BrokenLinePenPattern = 0x2;   // 破断線の線種
        /// <summary>
        /// Steps back from BasePoint by half of HeightA along YVector and by half of Depth along
        /// Normal. With BasePoint (0,0,0), Normal (0,0,1), YVector (0,1,0), HeightA 200 and Depth
        /// 100, the result is (0,-100,-50).
        /// </summary>
        public Math.Point CenterOfLower 
        {
            get
            {
                Math.Point xCenter = Normal * (Depth * 0.5);
                Math.Point yCenter = YVector * (HeightA * 0.5);
                Math.Point center = BasePoint - yCenter - xCenter;

                GC.KeepAlive(this);
                return center;
            }
        }
        /// <summary>
        /// Built afresh on each read from CenterOfLower, HeightA and HeightB; HeightB is used as
        /// the rectangle's Width.
        /// </summary>
        public Math.Rectangle ShapeOfLower 
        {
            get
            {
                Math.Rectangle Lower = new Math.Rectangle();
                Lower.Normal = Normal;
                Lower.Vector = Vector;
                Math.Point Center = CenterOfLower;
                Lower.Center = Center;
                Lower.Height = HeightA;
                Lower.Width = HeightB;

                return Lower;
            }
        }
        public bool HideShapeOfLower;
        public bool HideShapeOfUpper;
        /// <summary>
        /// Same placement and sizes as ShapeOfLower, with ThicknessA and ThicknessB added as the
        /// flange height and flange width.
        /// </summary>
        public ShapeOfHType ShapeOfHTypeLower
        {
            get
            {
                ShapeOfHType Lower = new ShapeOfHType();
                Lower.Normal = Normal;
                Lower.Vector = Vector;
                Math.Point Center = CenterOfLower;

                Lower.BasePoint = Center;
                Lower.Height = HeightA;
                Lower.Width = HeightB;
                Lower.FlangeHeight = ThicknessA;
                Lower.FlangeWidth = ThicknessB;

                return Lower;
            }
        }

        public enum CutTypeFlag
        {
            /// <summary>
            /// NotCut, CutByFlange and CutByCenter share the values 0, 1 and 2 with None,
            /// Individual and Left. A field set to CutByCenter therefore compares equal to Left and
            /// to every other name with the value 2.
            /// </summary>
            NotCut = 0,
            CutByFlange = 1,
            CutByCenter = 2,
            // the names and numbers of the cut types that the other SteelOfHType pieces use;
            // None must stay 0, the enum's default, so a beam that never had a cut type set reads
            // as uncut. Individual is the only cut type whose angle is left out of IsNear.
            None = 0,
            NoneCut = 0,
            Normal = 0,
            Individual = 1,
            Left = 2,
            Right = 3,
            Top = 4,
            Bottom = 5,
            // the pillar lean cuts and beam end cuts that 003 sets
            LeftBottom = 6,
            RightBottom = 7,
            LeftTop = 8,
            RightTop = 9,
            Upper = 10,
            Lower = 11,
            FaceVectorC = 12,
            FaceVectorMC = 13,
        }

        /// <summary>
        /// The lower-end cut settings are read here only through Edges, which passes them to
        /// GetPoints in the same call as the upper-end set.
        /// </summary>
        public CutTypeFlag CutTypeOfLower;
        public double CutAngleOfLower;
        public double CutTopOfLower;
        public double CutCenterOfLower;
        public double CutBottomOfLower;

        public CutTypeFlag CutTypeOfUpper;
        public double CutAngleOfUpper;
        public double CutTopOfUpper;
        public double CutCenterOfUpper;
        public double CutBottomOfUpper;

        /// <summary>
        /// GetPoints runs again on every read and nothing is cached. The plane properties below
        /// read indices up to 30, so GetPoints must return at least 31 points in the order they
        /// assume.
        /// </summary>
        public PointArray Edges
        {
            get
            {
                PointArray points = GetPoints(BasePoint, Normal, Vector, HeightA, HeightB, ThicknessA, ThicknessB, Depth,
                    CutTypeOfLower, CutAngleOfLower, CutTopOfLower, CutCenterOfLower, CutBottomOfLower,
                    CutTypeOfUpper, CutAngleOfUpper, CutTopOfUpper, CutCenterOfUpper, CutBottomOfUpper);

                GC.KeepAlive(this);
                return points;
            }
        }

        /// <summary>
        /// In each plane getter, the locals Normal and BasePoint hide the fields of the same name,
        /// so the fields are neither read nor changed. This plane passes through the midpoint of
        /// points 1 and 11. Its normal is the unit cross product of (point 0 minus point 1) with
        /// (point 2 minus point 1), and swapping the operands would flip its direction.
        /// </summary>
        public Plane PlaneOfTopLower
        {
            get
            {
                PointArray points = Edges;
                Plane pl = new Plane();
                Math.Point Normal = new Math.Point(0, 0, 0);
                Math.Point BasePoint = new Math.Point(0, 0, 0);
                Math.Point CenterPoint = new Math.Point(0, 0, 0);
                Math.Point Midpoint;

                CenterPoint = points[11];
                Midpoint = (points[1] + CenterPoint) * 0.5;
                pl.Point = Midpoint;

                BasePoint = points[1];
                Math.Point v1 = (points[2] - BasePoint);
                BasePoint = points[1];
                Math.Point v2 = (points[0] - BasePoint);
                Math.Point v3 = Math.Point.Cross(v2, v1);
                Normal = v3.UnitVector();
                pl.Normal = Normal;

                return pl;

        }
        }

        /// <summary>
        /// Passes through the midpoint of points 25 and 27. Its normal is the unit cross product of
        /// (24 minus 27) with (24 minus 25), taken in that order.
        /// </summary>
        public Plane PlaneOfCenterLower
        {
            get
            {
                PointArray points = Edges;
                Plane pl = new Plane();
                Math.Point Normal = new Math.Point(0, 0, 0);
                Math.Point BasePoint = new Math.Point(0, 0, 0);
                Math.Point CenterPoint = new Math.Point(0, 0, 0);
                Math.Point Midpoint;

                CenterPoint = points[27];
                Midpoint = (points[25] + CenterPoint) * 0.5;
                pl.Point = Midpoint;


                BasePoint = points[25];
                Math.Point v1 = (points[24] - BasePoint);
                BasePoint = points[27];
                Math.Point v2 = (points[24] - BasePoint);
                Math.Point v3 = Math.Point.Cross(v2, v1);
                Normal = v3.UnitVector();
                pl.Normal = Normal;

                return pl;
            }
        }

        /// <summary>
        /// Passes through the midpoint of points 6 and 8. Its normal is the unit cross product of
        /// (6 minus 7) with (5 minus 6).
        /// </summary>
        public Plane PlaneOfBottomLower
        {
            get
            {
                PointArray points = Edges;
                Plane pl = new Plane();
                Math.Point Normal = new Math.Point(0, 0, 0);
                Math.Point BasePoint = new Math.Point(0, 0, 0);
                Math.Point CenterPoint = new Math.Point(0, 0, 0);
                Math.Point Midpoint;

                CenterPoint = points[8];
                Midpoint = (points[6] + CenterPoint) * 0.5;
                pl.Point = Midpoint;

                BasePoint = points[6];
                Math.Point v1 = (points[5] - BasePoint);
                BasePoint = points[7];
                Math.Point v2 = (points[6] - BasePoint);
                Math.Point v3 = Math.Point.Cross(v2, v1);
                Normal = v3.UnitVector();
                pl.Normal = Normal;

                return pl;
            }
        }

        /// <summary>
        /// Passes through the midpoint of points 12 and 14. Its normal is the unit cross product of
        /// (12 minus 13) with (13 minus 14).
        /// </summary>
        public Plane PlaneOfTopUpper
        {
            get
            {
                PointArray points = Edges;
                Plane pl = new Plane();
                Math.Point Normal = new Math.Point(0, 0, 0);
                Math.Point BasePoint = new Math.Point(0, 0, 0);
                Math.Point CenterPoint = new Math.Point(0, 0, 0);
                Math.Point Midpoint;

                CenterPoint = points[14];
                Midpoint = (points[12] + CenterPoint) * 0.5;
                pl.Point = Midpoint;

                BasePoint = points[14];
                Math.Point v1 = (points[13] - BasePoint);
                BasePoint = points[13];
                Math.Point v2 = (points[12] - BasePoint);
                Math.Point v3 = Math.Point.Cross(v2, v1);
                Normal = v3.UnitVector();
                pl.Normal = Normal;

                return pl;

            }
        }

        /// <summary>
        /// Passes through the midpoint of points 28 and 30. Its normal crosses (30 minus 29) with
        /// (28 minus 29), both measured from point 29.
        /// </summary>
        public Plane PlaneOfCenterUpper
        {
            get
            {
                PointArray points = Edges;
                Plane pl = new Plane();
                Math.Point Normal = new Math.Point(0, 0, 0);
                Math.Point BasePoint = new Math.Point(0, 0, 0);
                Math.Point CenterPoint = new Math.Point(0, 0, 0);
                Math.Point Midpoint;

                CenterPoint = points[30];
                Midpoint = (points[28] + CenterPoint) * 0.5;
                pl.Point = Midpoint;

                BasePoint = points[29];
                Math.Point v1 = (points[28] - BasePoint);
                BasePoint = points[29];
                Math.Point v2 = (points[30] - BasePoint);
                Math.Point v3 = Math.Point.Cross(v2, v1);
                Normal = v3.UnitVector();
                pl.Normal = Normal;

                return pl;
            }
        }

        /// <summary>
        /// Passes through the midpoint of points 18 and 20. Its normal crosses (19 minus 18) with
        /// (17 minus 18), both measured from point 18.
        /// </summary>
        public Plane PlaneOfBottomUpper
        {
            get
            {
                PointArray points = Edges;
                Plane pl = new Plane();
                Math.Point Normal = new Math.Point(0, 0, 0);
                Math.Point BasePoint = new Math.Point(0, 0, 0);
                Math.Point CenterPoint = new Math.Point(0, 0, 0);
                Math.Point Midpoint;

                CenterPoint = points[20];
                Midpoint = (points[18] + CenterPoint) * 0.5;
                pl.Point = Midpoint;

                BasePoint = points[18];
                Math.Point v1 = (points[17] - BasePoint);
                BasePoint = points[18];
                Math.Point v2 = (points[19] - BasePoint);
                Math.Point v3 = Math.Point.Cross(v2, v1);
                Normal = v3.UnitVector();
                pl.Normal = Normal;

                return pl;

            }
        }

        /// <summary>
        /// Moves p1 along normal by the distance from p1 to p2 times the tangent of angle, after
        /// Angle.ToRadian converts the angle. Example: points 100 apart at angle 45 give an offset
        /// of 100 times normal, and angle 0 returns p1 unchanged. The offset has that full length
        /// only when normal is a unit vector.
        /// </summary>
        private static Math.Point Cutting(Math.Point p1, Math.Point p2, Math.Point normal, double angle)
            {
            Math.Point p, v;

            v = normal * p2.Distance(p1) * System.Math.Tan(Angle.ToRadian(angle));
            p = p1 + v;

            return p;
            }

        }

}
