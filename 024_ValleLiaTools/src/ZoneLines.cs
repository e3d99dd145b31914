/*
 * Keeps zone segments along one line, each measured by distances from a common start point, and
 * resolves overlaps so that each stretch belongs to a single zone. Correct orients every segment
 * forward, sorts by start then end distance, and sweeps adjacent pairs, trimming, splitting or
 * removing segments so the one with the smaller SortID wins. GetColor then returns the color of
 * the first segment containing a point.
 */
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// ゾーンラインのリスト
	/// </summary>
	public class ZoneLines : List<ZoneLine>
	{
		/// <summary>
		/// 指定された位置のカテゴリの色を取得する
		/// System.Drawing.Color
		/// </summary>
		/// <param name="p">位置</param>
		/// <param name="outsideColor">ゾーン外の色</param>
		public System.Drawing.Color GetColor(Point p, System.Drawing.Color outsideColor)
		{
			// The first matching segment in list order wins, so the result depends on the list
			// having been corrected and sorted.
			foreach(var zoneLine in this)
			{
				if(zoneLine.Line.IsOnLine(p))
				{
					return zoneLine.Color;
				}
			}

			return outsideColor;
		}

		/// <summary>
		/// 混同しているゾーンを修正する
		/// </summary>
		public void Correct()
		{
			// 向きを揃えてソート
			foreach(var zoneLine in this)
			{
				// Distances and line ends are swapped together, keeping DistanceS <= DistanceE and
				// Line.S at the start distance.
				if(zoneLine.DistanceS > zoneLine.DistanceE)
				{
					Calc.Swap(ref zoneLine.DistanceS, ref zoneLine.DistanceE);
					Calc.Swap(ref zoneLine.Line.S, ref zoneLine.Line.E);
				}
			}

			// Uses ZoneLine.CompareTo: ordered by DistanceS, and by DistanceE when the starts are
			// nearly equal.
			this.Sort();

			// ゾーンの被りを修正する
			int n = 1;
			if(1 < this.Count)
			{
				// n always stays i + 1. The paired decrements after a removal or re-sort make the
				// next loop step revisit the same index with its new neighbour.
				int i = 0;
				do
				{
					var zoneLine0 = this[i];
					var zoneLine1 = this[n];

					double distance0e = zoneLine0.DistanceE;
					double distance1s = zoneLine1.DistanceS;
					if(distance0e > distance1s)
					{
						// Here zoneLine1 lies wholly inside zoneLine0. A lower or equal SortID
						// takes priority, so on a tie the earlier segment survives.
						if(distance0e >= zoneLine1.DistanceE)
						{
							// ゾーン線１がゾーン線０に含まれ、ゾーン線０が優先される場合はゾーン線１を削除
							if(zoneLine0.SortID <= zoneLine1.SortID)
							{
								this.RemoveAt(n);
								n--;
								i--;
							}

							// もし始点終点が完全に重なっていた場合は、ゾーン線０を削除
							else if(Calc.IsNearValue(zoneLine0.DistanceS, distance1s) && Calc.IsNearValue(zoneLine0.DistanceE, zoneLine1.DistanceE))
							{
								this.RemoveAt(i);
								n--;
								i--;
							}
							else
							{
								// ゾーン線１でゾーン線０を切る
								var zoneLineNew = new ZoneLine(zoneLine0);
								// Split example: zoneLine0 spans 0–10 with SortID 2 and zoneLine1
								// spans 3–5 with SortID 1. zoneLine0 becomes 0–3, and a new copy
								// spanning 5–10 is inserted by distance, leaving zoneLine1 in
								// between.
								zoneLine0.Line.E = zoneLine1.Line.S;
								zoneLine0.DistanceE = zoneLine1.DistanceS;

								zoneLineNew.Line.S = zoneLine1.Line.E;
								zoneLineNew.DistanceS = zoneLine1.DistanceE;

								this.InsertByDistance(zoneLineNew);
							}
						}
						else
						{
							// 被る位置がゾーン線１の終点より手前の場合
							if(zoneLine0.SortID <= zoneLine1.SortID)
							{
								// Partial overlap where zoneLine0 wins: zoneLine1 now starts where
								// zoneLine0 ends. For example, 0–6 (SortID 1) and 4–9 (SortID 2)
								// give 6–9. The list is re-sorted because the moved start can
								// change this segment's position.
								zoneLine1.Line.S = zoneLine0.Line.E;
								zoneLine1.DistanceS = zoneLine0.DistanceE;
								this.Sort();
								n--;
								i--;
							}
							else
							{
								// Otherwise zoneLine0 gives way and ends where zoneLine1 begins;
								// no re-sort is needed because its start is unchanged.
								zoneLine0.Line.E = zoneLine1.Line.S;
								zoneLine0.DistanceE = zoneLine1.DistanceS;
							}
						}
					}
					n++;
					i++;
				}
				while(n < this.Count);
			}
		}

		/// <summary>
		/// 距離を考慮して挿入
		/// int
		/// </summary>
		/// <param name="line">追加するライン</param>
		/// <returns>挿入位置</returns>
		public int InsertByDistance(ZoneLine line)
		{
			// Inserts before the first element whose DistanceS is strictly greater, so equal
			// starts go after existing ones. On an empty list, or when no start is greater, the
			// line is appended. Order is kept only if the list is already sorted by start.
			int i = 0;
			if(0 < this.Count)
			{
				do
				{
					var p = this[i];
					double distance = p.DistanceS;
					if(distance > line.DistanceS)
					{
						this.Insert(i, line);
						return i;
					}

					i++;
				}
				while(i < this.Count);
			}

			this.Add(line);
			return this.Count - 1;
		}
	}
}
