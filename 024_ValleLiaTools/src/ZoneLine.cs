using ValleLia.Math;
using System;
using System.Drawing;

namespace ValleLia.Tools
{
	/// <summary>
	/// ゾーンライン
	/// </summary>
	public class ZoneLine : IComparable
	{
		/// <summary>
		/// カテゴリ名
		/// </summary>
		public string CategoryName;

		/// <summary>
		/// ゾーン名
		/// </summary>
		public string ZoneName;

		/// <summary>
		/// 色
		/// </summary>
		public Color Color;

		/// <summary>
		/// 線分
		/// </summary>
		public Line Line;

		/// <summary>
		/// 始点までの距離
		/// </summary>
		public double DistanceS;

		/// <summary>
		/// 終点までの距離
		/// </summary>
		public double DistanceE;

		/// <summary>
		/// ソート対象ID
		/// </summary>
		public int SortID;

		/// <summary>
		/// 天井内空間
		/// </summary>
		public bool CeilingSpace;

		/// <summary>
		/// コンストラクタ
		/// void
		/// </summary>
		/// <param name="source">複製元</param>
		public ZoneLine(ZoneLine source)
		{
			this.Copy(source);
		}

		/// <summary>
		/// コンストラクタ
		/// void
		/// </summary>
		public ZoneLine()
		{
		}

		/// <summary>
		/// 複製
		/// void
		/// </summary>
		/// <param name="source">複製元</param>
		public void Copy(ZoneLine source)
		{
			this.CategoryName = source.CategoryName;
			this.ZoneName = source.ZoneName;
			this.Color = source.Color;
			this.Line = source.Line;
			this.DistanceS = source.DistanceS;
			this.DistanceE = source.DistanceE;
			this.SortID = source.SortID;
			this.CeilingSpace = source.CeilingSpace;
		}

		/// <summary>
		/// 複製
		/// ZoneLine
		/// </summary>
		public ZoneLine Clone()
		{
			return new ZoneLine(this);
		}

		/// <summary>
		/// 始点までの距離を設定する
		/// </summary>
		/// <param name="s">始点としたい点</param>
		public void SetDistance(ValleLia.Math.Point s)
		{
			// Both distances are measured from an outside point. When the line points toward that
			// point, DistanceS ends up larger than DistanceE; ZoneLines.Correct swaps them back.
			this.DistanceS = s.Distance(this.Line.S);
			this.DistanceE = s.Distance(this.Line.E);
		}

		/// <summary>
		/// 距離がゾーンラインの始点－誤差～終点＋誤差の範囲内にあるか？
		/// bool
		/// </summary>
		public bool Contains(double distance)
		{
			// Allows 0.001 of slack at both ends. For example, with DistanceS 2 and DistanceE 5, a
			// distance of 5.0005 still counts as inside.
			if((this.DistanceS - 0.001) <= distance && (this.DistanceE + 0.001) >= distance)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// 比較
		/// int
		/// </summary>
		/// <param name="obj">比較対象</param>
		public virtual int CompareTo(object obj)
		{
			// Orders by start distance, and by end distance when the starts are nearly equal.
			// Throws InvalidCastException if obj is not a ZoneLine.
			var p = (ZoneLine)obj;
			if(Calc.IsNearValue(this.DistanceS, p.DistanceS))
			{
				return this.DistanceE.CompareTo(p.DistanceE);
			}

			return this.DistanceS.CompareTo(p.DistanceS);
		}
	}
}
