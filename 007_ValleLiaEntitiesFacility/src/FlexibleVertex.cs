/*
 * Holds one vertex as a point plus five radius-related values, which this type stores but never
 * computes. Read and Write map each value to the key plus a fixed suffix, so the key "V2" gives
 * "V2Point", "V2MaxRadius" and so on, and the same prefix must be used in both directions. Move,
 * Rotate, Scale and Reverse change only the point, leaving the radius values as they were. No is
 * left out by both binary serialization and Write.
 */
using System;
using System.Runtime.InteropServices;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// フィッティング、フランジの頂点を扱うクラス
    /// </summary>
    [Serializable()]
    public class FlexibleVertex
    {
        /// <summary>
        /// 属性：点Point
        /// </summary>
        Point point;

        /// <summary>
        /// 属性：最大半径
        /// </summary>
        private double maxRadius;

        /// <summary>
        /// 属性：平面座標の原点と点Pointを結ぶ線分に対する垂直方向の1/2地点の点から任意の半径を求める割合
        /// </summary>
        private double radiusRate;

        /// <summary>
        /// 属性：最大半径
        /// </summary>
        private double maxRadiusSingle;

        /// <summary>
        /// 属性：始点、終点を含む特徴線と半径を除いた平面に垂直な線分から最大半径を求める割合
        /// </summary>
        private double radius;

        /// <summary>
        /// 属性：始点、終点を含む平面の点間距離から任意の半径を割合で求める倍率
        /// </summary>
        private double singleRadius;

        /// <summary>
        /// 属性：要素№
        /// </summary>
        [NonSerialized]
        public int No;

        /// <summary>
        /// 点位置を指定するコンストラクタ
        /// </summary>
        /// <param name="point">点位置</param>
        public FlexibleVertex(Point point)
        {
            // Only the point is set; the five radius values and No keep their default 0.
            this.point = point;
        }

        /// <summary>
        /// FlexibleVertexからの複製を作成するコンストラクタ
        /// </summary>
        /// <param name="vertexSource">複製元</param>
        public FlexibleVertex(FlexibleVertex fv)
        {
            // Copies every field including No, which Write and binary serialization leave out.
            FlexibleVertex vertexSource = fv;
            point = vertexSource.point;
            this.maxRadius = vertexSource.maxRadius;
            this.radiusRate = vertexSource.radiusRate;
            this.maxRadiusSingle = vertexSource.maxRadiusSingle;
            this.No = vertexSource.No;
            this.radius = vertexSource.radius;
            this.singleRadius = vertexSource.singleRadius;
        }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public FlexibleVertex()
        {
        }

        /// <summary>
        /// 点座標の取得、設定
        /// </summary>
        public Point Point
        {
            get { return point; }
            set { point = value; }
        }

        /// <summary>
        /// 最大半径の取得、設定
        /// </summary>
        public double MaxRadius
        {
            get { return this.maxRadius; }
            set { this.maxRadius = value; }
        }

        /// <summary>
        /// 平面座標の原点と点Pointを結ぶ線分に対する垂直方向の1/2地点の点から任意の半径を求める割合の取得、設定
        /// </summary>
        public double RadiusRate
        {
            get { return this.radiusRate; }
            set { this.radiusRate = value; }
        }

        /// <summary>
        /// 最大半径をの取得、設定
        /// </summary>
        public double MaxRadiusSingle
        {
            get { return this.maxRadiusSingle; }
            set { this.maxRadiusSingle = value; }
        }

        /// <summary>
        /// 始点、終点を含む特徴線と半径を除いた平面に垂直な線分から最大半径を求める割合の取得、設定
        /// </summary>
        public double Radius
        {
            get { return this.radius; }
            set { this.radius = value; }
        }
        
        /// <summary>
        /// 始点、終点を含む平面の点間距離から任意の半径を割合で求める倍率の取得、設定
        /// </summary>
        public double SingleRadius
        {
            get { return this.singleRadius; }
            set { this.singleRadius = value; }
        }

        /// <summary>
        /// プロパティを読み込む
        /// </summary>
        /// <param name="reader">読込みを行うDictionaryReader</param>
        /// <param name="key">プロパティ読み込みキー</param>
        public void Read(DictionaryReader reader, string key)
        {
            // Point, MaxRadius and RadiusRate are read with no prior reset, so each keeps whatever
            // the reader leaves in it.
            reader.ReadPoint(key + "Point", ref this.point);
            reader.ReadDouble(key + "MaxRadius", ref this.maxRadius);
            reader.ReadDouble(key + "RadiusRate", ref this.radiusRate);
            // These three fields are zeroed first, so any that the reader does not fill end up 0
            // instead of keeping an earlier value.
            this.maxRadiusSingle = 0;
            reader.ReadDouble(key + "MaxRadiusSingle", ref this.maxRadiusSingle);
            this.radius = 0;
            this.singleRadius = 0;
            reader.ReadDouble(key + "Radius", ref this.radius);
            reader.ReadDouble(key + "SingleRadius", ref this.singleRadius);       
        }

        /// <summary>
        /// プロパティを書き込む
        /// </summary>
        /// <param name="writer">書込みを行うDictionaryWriter</param>
        /// <param name="key">プロパティ書き込みキー</param>
        public void Write(DictionaryWriter writer, string key)
        {
            // Writes the point and all five values under the suffixes Read expects; No is not
            // written.
            writer.WritePoint(key + "Point", this.point);
            writer.WriteDouble(key + "MaxRadius", this.maxRadius);
            writer.WriteDouble(key + "RadiusRate", this.radiusRate);
            writer.WriteDouble(key + "MaxRadiusSingle", this.maxRadiusSingle);
            writer.WriteDouble(key + "Radius", this.radius);
            writer.WriteDouble(key + "SingleRadius", this.singleRadius);
        }

        /// <summary>
        /// 移動
        /// </summary>
        /// <param name="moveVector">移動ベクトル</param>
        public void Move(Point moveVector)
        {
            // Adds the vector to the point only, leaving the radius values unchanged.
            this.point += moveVector;
        }

        /// <summary>
        /// 回転
        /// </summary>
        /// <param name="mat">回転マトリックス</param>
        public void Rotate(Matrix mat)
        {
            // Multiplies the stored point by the matrix; the radius values are not transformed.
            this.point *= mat;
        }

        /// <summary>
        /// 拡大縮小
        /// </summary>
        /// <param name="scale">拡大縮小</param>
        public void Scale(double scale)
        {
            // Only the point is multiplied. After a factor of 2, for example, MaxRadius, Radius
            // and the other values keep their previous size.
            this.point *= scale;
        }

        /// <summary>
        /// 座標反転
        /// </summary>
        /// <param name="x">X軸反転？</param>
        /// <param name="y">Y軸反転？</param>
        /// <param name="z">Z軸反転？</param>
        public void Reverse(
            [MarshalAs(UnmanagedType.U1)] bool x, 
            [MarshalAs(UnmanagedType.U1)] bool y, 
            [MarshalAs(UnmanagedType.U1)] bool z)
        {
            // Calls Reverse on the stored point with the three axis flags; the radius values are
            // unaffected.
            this.point.Reverse(x, y, z);
        }
    }
}
