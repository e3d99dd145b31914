/*
 * Builds the length of a virtual wire as a list of unchangeable partial lengths, each split into
 * an XY part, a Z part and an extra correction. Add turns a start point and an end point into one
 * entry, and the sum properties fold over the whole list. ToString treats a total as millimetres
 * and turns it into a metre string for display. VirtualElectricWireLength owns the list, and
 * entries are made through the internal constructor and are not changed afterwards.
 */
using ValleLia.Math;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ValleLia.Tools
{
	///<summary><see cref="VirtualElectricWireLength"/>の部分長さを表すクラスです。</summary>
	///<remarks>このクラスのオブジェクトは変更することはできません。</remarks>
	public sealed class VirtualElectricWirePartialLength
	{
		/// <summary>部分長さが XY 平面上での距離を表す場合のその距離の値を取得します。</summary>
		public double XY
		{
			get { return xy; }
		}
		/// <summary>
		/// The three fields are assigned only in the constructor, which keeps each instance
		/// unchanged after it is created.
		/// </summary>
		private double xy;
		/// <summary>部分長さが Z 平面上での距離を表す場合のその距離の値を取得します。</summary>
		public double Z
		{
			get { return z; }
		}
		private double z;
		/// <summary>クランク、屋外側支線、始動用継電器などの補正前の長さを取得します。</summary>
		public double Extra
		{
			get { return extra; }
		}
		private double extra;
		/// <summary>このプロパティは補正後の長さを取得します</summary>
		public double Total
		{
			// Total includes extra. For example, xy 3000, z 500 and extra 200 give a Total of
			// 3700, while TotalWithoutExtra gives 3500.
			get { return z + xy + extra; }
		}
		/// <summary>このプロパティは補正前の長さを取得します</summary>
		public double TotalWithoutExtra
		{
			get { return z + xy; }
		}
		/// <summary><see cref="VirtualElectricWirePartialLength"/> の新しいインスタンスを構築します</summary>
		internal VirtualElectricWirePartialLength(double xy, double z, double extra)
		{
			this.xy = xy;
			this.z = z;
			this.extra = extra;
		}
		/// <summary>このオブジェクトが参照する長さを文字列表現にして返します。</summary>
		/// <param name="format">単位をｍに換算した長さを文字列化するときに使用する書式を表す文字列です。</param>
		/// <param name="zeroToEmpty">
		/// <see langword="true"/> の場合、換算後の長さが 0 のときには、
		/// 空欄にして、<see langword="false"/> の場合は 0 の文字列表現にして返します。
		/// </param>
		/// <returns>セルに表示するための表現を返します。</returns>
		public string ToString(string format, bool zeroToEmpty)
		{
			// The value is divided by 1000 before the near-zero test, so the test applies to the
			// metre value. With format "0.0", a Total of 2500 gives "2.5", and the decimal
			// separator follows the current culture.
			double totalInMeter = Total / 1000;
			if (zeroToEmpty && Calc.IsNearZero(totalInMeter)) return "";
			string r = totalInMeter.ToString(format);
			// GC.KeepAlive keeps this object reachable until the string is built and does not
			// change the result.
			GC.KeepAlive(this);
			return r;
		}
		/// <summary>このオブジェクトを文字列表現にして返します。</summary>
		public string ToString(string format)
		{
			// The shorter overloads supply "0.0" and false for any argument they leave out.
			return ToString(format, false);
		}
		/// <summary>このオブジェクトを文字列表現にして返します。</summary>
		public string ToString(bool zeroToEmpty)
		{
			return ToString("0.0", zeroToEmpty);
		}
		/// <summary>このオブジェクトを文字列表現にして返します。</summary>
		public sealed override string ToString()
		{
			return ToString("0.0", false);
		}
	}
	/// <summary><see cref="VirtualElectricWirePartialLength"/>を要素とする配列表現です。</summary>
	public sealed class VirtualElectricWireLength : IReadOnlyList<VirtualElectricWirePartialLength>
	{
		/// <summary><see cref="VirtualElectricWireLength"/> の新しいインスタンスを初期化します。</summary>
		public VirtualElectricWireLength() { partialLengths = new List<VirtualElectricWirePartialLength>(); }
		/// <summary>
		/// Entries stay in the order they were added, and later indexes shift down by one when
		/// Remove deletes an entry.
		/// </summary>
		private List<VirtualElectricWirePartialLength> partialLengths;
		/// <summary>指定したインデックスの部分長さを返します。</summary>
		public VirtualElectricWirePartialLength this[int index]
		{
			// An index out of range throws ArgumentOutOfRangeException from the list.
			get { VirtualElectricWirePartialLength r = partialLengths[index]; GC.KeepAlive(this); return r; }
		}
		/// <summary>登録されている部分長さの個数を返します。</summary>
		public int Count { get { int c = partialLengths.Count; GC.KeepAlive(this); return c; } }
		/// <summary>登録された全ての部分長さから、XY平面上での距離の合計値を取得します。</summary>
		public double XY
		{
			get
			{
				// Each sum starts at 0, so an empty list gives 0 for XY, Z, Extra and both totals.
				double sum = 0;
				foreach (VirtualElectricWirePartialLength length in partialLengths)
				{
					sum += length.XY;
				}
				GC.KeepAlive(this);
				return sum;
			}
		}
		/// <summary>登録された全ての部分長さから、Z平面上での距離の合計値を取得します。</summary>
		public double Z
		{
			get
			{
				double sum = 0;
				foreach (VirtualElectricWirePartialLength length in partialLengths)
				{
					sum += length.Z;
				}
				GC.KeepAlive(this);
				return sum;
			}
		}
		/// <summary>登録された全ての部分長さから、クランク、屋外側支線、始動用継電器などの補正前の長さの合計値を取得します。</summary>
		public double Extra
		{
			get
			{
				double sum = 0;
				foreach (VirtualElectricWirePartialLength length in partialLengths)
				{
					sum += length.Extra;
				}
				GC.KeepAlive(this);
				return sum;
			}
		}
		/// <summary>登録された全ての部分長さの展開長さをの合計値を取得します。</summary>
		public double Total
		{
			get
			{
				double sum = 0;
				foreach (VirtualElectricWirePartialLength length in partialLengths)
				{
					// Adding up each entry's Total gives XY + Z + Extra for the whole list, apart
					// from floating-point rounding.
					sum += length.Total;
				}
				GC.KeepAlive(this);
				return sum;
			}
		}
		/// <summary>登録された全ての部分長さから、補正前の長さの合計値を取得します。</summary>
		/// <remarks>この値はクランク、屋外側支線、始動用継電器などの補正を含みません。</remarks>
		public double TotalWithoutExtra
		{
			get
			{
				double sum = 0;
				foreach (VirtualElectricWirePartialLength length in partialLengths)
				{
					sum += length.TotalWithoutExtra;
				}
				GC.KeepAlive(this);
				return sum;
			}
		}
		///<summary>配列に部分長さを追加します。</summary>
		///<param name="s">この区間の始点</param>
		///<param name="e">この区間の終点</param>
		///<param name="extra">継電盤からの引き込みおよび端子までの巻き上げ、ならびに屋外側支線などの補正量（単位：ｍｍ)</param>
		///<param name="rightAngle"><see langword="true"/>の場合、この区間はXY平面上の距離とZ平面上の距離の和で構成され、<see langword="false"/>の場合は三次元空間上の距離で構成されます。</param>
		public void Add(Point s, Point e, double extra, bool rightAngle)
		{
			double z;
			// In the right-angle case the XY part is |dx| + |dy|, a path along the axes. For
			// example, s (0,0,0) and e (3000,4000,2000) give xy 7000 and z 2000, so
			// TotalWithoutExtra is 9000. In both branches extra is stored as given, with no range
			// check.
			if (rightAngle)
			{
				double zz = s.Z - e.Z;
				double yy = System.Math.Abs(s.Y - e.Y);
				double xy = System.Math.Abs(s.X - e.X) + yy;
				partialLengths.Add(new VirtualElectricWirePartialLength(xy, System.Math.Abs(zz), extra));
			}
			else
			{
				// Otherwise the XY part comes from DistanceXY. In both branches the Z part is
				// |dz|, so swapping s and e leaves it unchanged.
				z = s.Z - e.Z;
				partialLengths.Add(new VirtualElectricWirePartialLength(s.DistanceXY(e), System.Math.Abs(z), extra));
			}
			GC.KeepAlive(this);
		}
		/// <summary>指定したインデックスの部分長さを削除します。</summary>
		public void Remove(int index) { partialLengths.RemoveAt(index); GC.KeepAlive(this); }
		/// <summary>全ての部分長さを削除します。</summary>
		public void Clear() { partialLengths.Clear(); GC.KeepAlive(this); }
		/// <summary>このオブジェクトが参照する合計の長さを文字列表現にして返します。</summary>
		/// <param name="format">単位をｍに換算した長さを文字列化するときに使用する書式を表す文字列です。</param>
		/// <param name="zeroToEmpty">
		/// <see langword="true"/> の場合、換算後の長さが 0 のときには、
		/// 空欄にして、<see langword="false"/> の場合は 0 の文字列表現にして返します。
		/// </param>
		/// <returns>セルに表示するための表現を返します。</returns>
		public string ToString(string format, bool withoutExtra, bool zeroToEmpty)
		{
			// withoutExtra chooses which total is shown. Here the near-zero test runs on the
			// millimetre value before the division by 1000.
			double wl = withoutExtra ? TotalWithoutExtra : Total;
			if (zeroToEmpty && Calc.IsNearZero(wl))
			{
				GC.KeepAlive(this);
				return "";
			}
			// For example, a total of 12340 with format "0.0" gives 12.3 metres.
			double totalInMeter = wl / 1000;
			string r = totalInMeter.ToString(format);
			GC.KeepAlive(this);
			return r;
		}
		/// <summary>このオブジェクトを文字列表現にして返します。</summary>
		public string ToString(string format)
		{
			return ToString(format, false, false);
		}
		/// <summary>このオブジェクトを文字列表現にして返します。</summary>
		public string ToString(bool withoutExtra, bool zeroToEmpty)
		{
			return ToString("0.0", withoutExtra, zeroToEmpty);
		}
		/// <summary>このオブジェクトを文字列表現にして返します。</summary>
		public sealed override string ToString()
		{
			return ToString("0.0", false, false);
		}
		/// <summary>部分長さを列挙する列挙子を返します。</summary>
		public IEnumerator<VirtualElectricWirePartialLength> GetEnumerator()
		{
			// Returns the list's own enumerator, so calling Add, Remove or Clear during
			// enumeration makes the next MoveNext throw InvalidOperationException.
			IEnumerator<VirtualElectricWirePartialLength> r = partialLengths.GetEnumerator();
			GC.KeepAlive(this);
			return r;
		}
		/// <summary>
		/// The non-generic GetEnumerator forwards to the typed one, so both enumerate the same
		/// list.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
