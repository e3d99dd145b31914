/*
 * Holds the pen, hatch and face style of a C-shaped steel member together with its geometry: a
 * base point, a local frame of Normal and Vector, its heights, thicknesses and depth, and the cut
 * settings at its lower and upper ends. Every derived value is recomputed from these public fields
 * on each read. Edges passes all geometry fields to GetPoints, and the six cut-plane getters then
 * pick fixed indices out of that point array. Cutting offsets a point sideways by a length scaled
 * with the tangent of a slope angle.
 */
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Shading;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Primitives
{
    [Serializable]
    public partial class SteelOfCType : Primitive
    {
        #region パブリック変数


        //========== ペン（スタイル）
        public short PenColor;          //ペン色
        public short PenWidth;          //ペン幅
        public short PenPattern;        //ペンパターン

        //========== ハッチ（スタイル）
        public short HatchStyle;        //ハッチパターン
        public float HatchPitch;        //ハッチピッチ
        public short HatchWidth;        //ハッチ線幅（300.0φまで数値がある）

        //========== 面（スタイル）
        public uint CGColor;            //面の色（※C++側の保存用の【RB】ではここはRGBの順に数値が保存される）

        //========== SteelOfCType専用
        public Math.Point BasePoint;         //基準点
        /// <summary>
        /// With Vector this forms the local frame; YVector is Normal × Vector, and Depth is
        /// measured along Normal.
        /// </summary>
        public Math.Point Normal;            //法線ベクトル
        public Math.Point Vector;            //ベクトル

        /// <summary>
        /// HeightA runs along YVector and HeightB along Vector when the lower flange centre and
        /// rectangle are derived.
        /// </summary>
        public double HeightA;
        public double HeightB;
        /// <summary>
        /// The thicknesses are only passed on to GetPoints here.
        /// </summary>
        public double ThicknessA;
        public double ThicknessB;
        public double Depth;

        public bool HaveBrokenLine;
        public const short BrokenLinePenPattern = 2;

        //============= 下フランジ側の切断面
        public CutTypeFlag CutTypeOfLower;
        /// <summary>
        /// These four values, with CutTypeOfLower, go to GetPoints and so shape the points the
        /// PlaneOf…Lower getters read.
        /// </summary>
        public double CutAngleOfLower;          //勾配
        public double CutTopOfLower;            //一方フランジ側
        public double CutCenterOfLower;         //ウエブ側
        public double CutBottomOfLower;         //他方フランジ側
        //============= 上フランジ側の切断面
        public CutTypeFlag CutTypeOfUpper;
        /// <summary>
        /// The upper-end counterparts of the lower cut values, read by the PlaneOf…Upper getters
        /// through Edges.
        /// </summary>
        public double CutAngleOfUpper;          //勾配
        public double CutTopOfUpper;            //一方フランジ側
        public double CutCenterOfUpper;         //ウエブ側
        public double CutBottomOfUpper;         //他方フランジ側

        #endregion

        #region プロパティ

        /// <summary>
        /// Ｙ方向の単位ベクトル
        /// </summary>
        public Math.Point YVector => Math.Point.Cross(this.Normal, this.Vector);

        /// <summary>
        /// 下フランジの中心
        /// </summary>
        public Math.Point CenterOfLower
        {
            get
            {
                Math.Point HalfHeightA = this.YVector * (this.HeightA * 0.5);
                Math.Point HalfHeightB = this.Vector * (this.HeightB * 0.5);
                Math.Point HalfDepth = this.Normal * (this.Depth * 0.5);
                // From BasePoint it moves half of HeightB along Vector, back half of HeightA along
                // YVector and back half of Depth along Normal. For example, HeightA 200, HeightB
                // 80 and Depth 1000 give an offset of 40·Vector − 100·YVector − 500·Normal.
                Math.Point v = HalfHeightB - HalfHeightA - HalfDepth;
                Math.Point p = this.BasePoint + v;
                // Keeps this instance reachable until the result has been computed.
                GC.KeepAlive(this);
                return p;
            }
        }

        /// <summary>
        /// 下フランジの形状
        /// </summary>
        public Math.Rectangle ShapeOfLower
        {
            get
            {
                // Centred on CenterOfLower and oriented by Normal and Vector, with HeightA as
                // Height and HeightB as Width; the centre is recomputed on each read.
                Math.Rectangle r = new Math.Rectangle
                {
                    Normal = this.Normal,
                    Vector = this.Vector,
                    Center = this.CenterOfLower,
                    Height = this.HeightA,
                    Width = this.HeightB
                };
                return r;
            }
        }

        /// <summary>
        /// 形状データ
        /// </summary>
        public PointArray Edges
        {
            get
            {
                // The index layout of the returned array is what every plane getter below relies
                // on, so the two must stay in step.
                PointArray pts = GetPoints(this.BasePoint, this.Normal, this.Vector,
                        this.HeightA, this.HeightB, this.ThicknessA, this.ThicknessB, this.Depth,
                        this.CutTypeOfLower, this.CutAngleOfLower, this.CutTopOfLower, this.CutCenterOfLower, this.CutBottomOfLower,
                        this.CutTypeOfUpper, this.CutAngleOfUpper, this.CutTopOfUpper, this.CutCenterOfUpper, this.CutBottomOfUpper);
                GC.KeepAlive(this);
                return pts;
            }
        }

        /// <summary>
        /// 一方フランジ切断面の平面情報
        /// </summary>
        public Plane PlaneOfTopLower
        {
            get
            {
                // Each plane getter rebuilds the whole edge array, so reading several planes
                // repeats the GetPoints work.
                PointArray pts = this.Edges;
                // The plane is anchored at the midpoint of points 0 and 16.
                Plane pln = new Plane
                {
                    Point = (pts[0] + pts[16]) * 0.5
                };
                // The normal is the cross product of two edges meeting at point 16. Operand order
                // decides which side it faces, and swapping the operands flips it.
                Math.Point p = Math.Point.Cross(pts[16] - pts[7], pts[1] - pts[16]);
                Math.Point n = p.UnitVector();
                pln.Normal = n;
                return pln;
            }
        }

        /// <summary>
        /// ウエブ切断面の平面情報
        /// </summary>
        public Plane PlaneOfCenterLower
        {
            get
            {
                PointArray pts = this.Edges;
                // Same pattern: anchored midway between points 20 and 22, with a normal from the
                // two edges meeting at 21.
                Plane pln = new Plane
                {
                    Point = (pts[20] + pts[22]) * 0.5
                };
                Math.Point p = Math.Point.Cross(pts[21] - pts[22], pts[20] - pts[21]);
                Math.Point n = p.UnitVector();
                pln.Normal = n;
                return pln;
            }
        }

        /// <summary>
        /// 他方フランジ切断面の平面情報
        /// </summary>
        public Plane PlaneOfBottomLower
        {
            get
            {
                PointArray pts = this.Edges;
                // Anchored midway between points 2 and 4; the normal comes from the edges running
                // from point 3 to points 2 and 4.
                Plane pln = new Plane
                {
                    Point = (pts[2] + pts[4]) * 0.5
                };
                Math.Point p = Math.Point.Cross(pts[2] - pts[3], pts[4] - pts[3]);
                Math.Point n = p.UnitVector();
                pln.Normal = n;
                return pln;
            }
        }

        /// <summary>
        /// 一方フランジ切断面の平面情報
        /// </summary>
        public Plane PlaneOfTopUpper
        {
            get
            {
                PointArray pts = this.Edges;
                // Anchored midway between points 8 and 18; the normal comes from the edges running
                // from point 9 to points 8 and 18.
                Plane pln = new Plane
                {
                    Point = (pts[8] + pts[18]) * 0.5
                };
                Math.Point p = Math.Point.Cross(pts[8] - pts[9], pts[18] - pts[9]);
                Math.Point n = p.UnitVector();
                pln.Normal = n;
                return pln;
            }
        }

        /// <summary>
        /// ウエブ切断面の平面情報
        /// </summary>
        public Plane PlaneOfCenterUpper
        {
            get
            {
                PointArray pts = this.Edges;
                // Anchored midway between points 25 and 27; the normal comes from the chained
                // edges 25→26 and 26→27.
                Plane pln = new Plane
                {
                    Point = (pts[25] + pts[27]) * 0.5
                };
                Math.Point p = Math.Point.Cross(pts[26] - pts[25], pts[27] - pts[26]);
                Math.Point n = p.UnitVector();
                pln.Normal = n;
                return pln;
            }
        }

        /// <summary>
        /// 他方フランジ切断面の平面情報
        /// </summary>
        public Plane PlaneOfBottomUpper
        {
            get
            {
                PointArray pts = this.Edges;
                // Anchored midway between points 10 and 12; the normal comes from the chained
                // edges 10→11 and 11→12.
                Plane pln = new Plane
                {
                    Point = (pts[10] + pts[12]) * 0.5
                };
                Math.Point p = Math.Point.Cross(pts[11] - pts[10], pts[12] - pts[11]);
                Math.Point n = p.UnitVector();
                pln.Normal = n;
                return pln;
            }
        }


        #region SteelOfCType専用
        /// <summary>
        /// ２次元かどうか？
        /// </summary>
        public override bool Is2D
        {
            // Marshalled as a one-byte value; it always reports false, so the member is treated as
            // three-dimensional.
            [return: MarshalAs(UnmanagedType.U1)]
            get => false;
        }
        #endregion
        #endregion
    
        #region プライベートメソッド
        /// <summary>
        /// 切断点
        /// </summary>
        /// <param name="p1">始点</param>
        /// <param name="p2">終点</param>
        /// <param name="normal">長さ方向の法線ベクトル</param>
        /// <param name="angle">勾配</param>
        private static Math.Point Cutting(Math.Point p1, Math.Point p2, Math.Point normal, double angle)
        {
            // The segment length p1–p2 is the height that the slope acts over.
            double height = p2.Distance(p1);
            double tan = System.Math.Tan(Angle.ToRadian(angle));
            // The sideways shift is height × tan(angle). For example, a length of 100 with an
            // angle whose tangent is 0.5 moves p1 by 50 along normal, and an angle of zero returns
            // p1 unchanged.
            Math.Point v1 = normal * (height * tan);
            Math.Point p = p1 + v1;
            return p;
        }
        #endregion
    }
}
