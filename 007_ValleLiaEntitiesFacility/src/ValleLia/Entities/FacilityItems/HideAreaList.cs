/*
 * Keeps an ordered collection of HideArea segments and answers whether a point or a segment falls
 * on any of them. The list stays null until an Add overload or Read creates it, and most members
 * treat null as empty. Add(Point, Point, PointArray) orders entries and resolves overlaps by
 * distance walked along a polyline. Add(HideArea, Point) orders them by position along a direction
 * and merges neighbours with HideArea.Merge, while Add(Point, Point) only appends. Both
 * ReviceAreas overloads rebuild the list through the ordered adds, and the transform methods
 * change ends through the S and E setters.
 */
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.FacilityItems
{
	[Serializable]
	public class HideAreaList
	{
		/// <summary>
		/// Null until the first Add or Read; entries may be point-like, with both ends coinciding.
		/// </summary>
		private List<HideArea> areas;

		public HideAreaList()
		{
		}

		public List<HideArea> Areas
		{
            get
            {
                List<HideArea> result = areas;
                GC.KeepAlive(this);
                return result;
            }

        }

        /// <summary>
        /// Returns null for a null list or an index at or past Count; a negative index reaches
        /// List&lt;T&gt; and throws ArgumentOutOfRangeException.
        /// </summary>
        public HideArea get_Area(int index)
        {
            List<HideArea> list = areas;
            if (list != null && index < list.Count)
            {
                HideArea result = areas[index];
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Same lookup and null result as get_Area.
        /// </summary>
        public HideArea this[int index]
        {
            get
            {
                List<HideArea> list = areas;
                if (list != null && index < list.Count)
                {
                    var result = areas[index];
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return null;
            }
        }

		public int Count
		{
			get
			{
                var lstArea = areas;
                if (lstArea == null)
                {
                    return 0;
                }
                var count = lstArea.Count;
                GC.KeepAlive(this);
                return count;
            }
        }

		/// <summary>
		/// Stops at the first area for which Line.IsCrossOverLine reports a crossing with
		/// pointS-pointE.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsHide(Point pointS, Point pointE)
		{
            List<HideArea> list = areas;
            if (list != null && list.Count != 0)
            {
                foreach (var area in areas)
                {
                    var e = area.e;
                    var s = area.s;
                    if (Line.IsCrossOverLine(pointS, pointE, s, e))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

		/// <summary>
		/// With edgeExclude set, point-like areas are skipped, so only areas with length can hide
		/// the point; otherwise the first area whose IsOnLine accepts the point gives true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
        public bool IsHide(Point point, [MarshalAs(UnmanagedType.U1)] bool edgeExclude)
        {
            var list = areas;
            if (list != null && list.Count != 0)
            {
                foreach (var area in areas)
                {
                    if (edgeExclude && area.IsNear())
                    {
                        continue;
                    }
                    if (area.IsOnLine(point))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
		public bool IsHide(Point point)
		{
            return IsHide(point, false);
        }

		/// <summary>
		/// Positions come from GetFlexibleLength along surefacePoints, and the list is expected to
		/// be ordered by that measure already. The new area is flipped first so its start has the
		/// smaller position. The loop then skips areas that end before it and inserts it ahead of
		/// the first area starting after its end. It drops the new area when an existing one covers
		/// it, or stretches or absorbs overlapping areas before appending what is left.
		/// </summary>
		public void Add(Point s, Point e, PointArray surefacePoints)
		{
			PointArray points = surefacePoints;
			var area = new HideArea(s, e);
			double lengthS = GetFlexibleLength(points, s);
			double lengthE = GetFlexibleLength(points, e);
			if (lengthE < lengthS)
			{
				area.S = e;
				area.E = s;
				double temp = lengthS;
				lengthS = lengthE;
				lengthE = temp;
			}
			if (areas == null)
			{
				areas = new List<HideArea>();
			}
			if (areas.Count == 0)
			{
				areas.Add(area);
				GC.KeepAlive(this);
				return;
			}
			for (int i = 0; i < areas.Count; i++)
			{
				double areaS = GetFlexibleLength(points, areas[i].s);
				double areaE = GetFlexibleLength(points, areas[i].e);
				// The existing area ends before the new one starts, so keep looking further along.
				if (areaE < lengthS)
				{
					continue;
				}
				if (lengthE < areaS)
				{
					areas.Insert(i, area);
					return;
				}
				// Already covered: existing [2,8] with new [3,6] leaves the list unchanged.
				if (areaS <= lengthS && areaE >= lengthE)
				{
					return;
				}
				// The new area starts earlier and ends inside this one, so the existing start is
				// pulled back: existing [4,9] with new [2,6] becomes [2,9].
				if (lengthE >= areaS && lengthE < areaE)
				{
					areas[i].S = area.s;
					return;
				}
				// The new area runs past this one's end and takes over its earlier start; the
				// existing entry is removed, so existing [2,5] with new [4,9] leaves one [2,9].
				// i-- keeps the loop on the entry that slid into slot i.
				if (lengthS <= areaE && lengthE > areaE)
				{
					if (areaS < lengthS)
					{
						area.S = areas[i].s;
					}
					areas.RemoveAt(i);
					i--;
				}
				else if (lengthS <= areaS && lengthE <= areaE)
				{
					areas.RemoveAt(i);
					i--;
				}
			}
			// No existing area starts after the new one ends, so it goes last.
			areas.Add(area);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Sorts area along vector and inserts it before the first area whose start lies further
		/// along vector, so ties go after existing ones. Neighbours are then merged in a single
		/// pass.
		/// </summary>
		public void Add(HideArea area, Point vector)
		{
			area.Sort(vector);
			if (areas == null)
			{
				areas = new List<HideArea>();
			}
			if (areas.Count == 0)
			{
				areas.Add(area);
				GC.KeepAlive(this);
				return;
			}
			int i = 0;
			var component = area.s.ComponentsOfVector(vector);
			while (i < areas.Count)
			{
				if (component < areas[i].s.ComponentsOfVector(vector))
				{
					break;
				}
				i++;
			}
			areas.Insert(i, area);
			if (!areas.Contains(area))
			{
				areas.Add(area);
			}
			// area2 is the last kept area. Each following area that Merge absorbs is removed while
			// area2 grows in place; otherwise that area becomes area2. Along x, [0,3], [2,5],
			// [7,8] end as [0,5], [7,8].
			HideArea area2 = areas[0];
			for (int j = 1; j < areas.Count; j++)
			{
				if (area2.Merge(areas[j]))
				{
					areas.RemoveAt(j);
					j--;
				}
				else
				{
					area2 = areas[j];
				}
			}
			GC.KeepAlive(this);
		}

		public void Add(Point s, Point e, Point vector)
		{
			var area = new HideArea(s, e);
			Add(area, vector);
		}

		/// <summary>
		/// Appends without ordering or merging, unlike the other overloads.
		/// </summary>
		public void Add(Point s, Point e)
		{
			var area = new HideArea(s, e);
			if (areas == null)
			{
				areas = new List<HideArea>();
			}
			areas.Add(area);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Clips every area to the segment s-e, then rebuilds the list sorted and merged from s
		/// towards e. It reads areas.Count directly, so the list must already exist.
		/// </summary>
		public void ReviceAreas(Point s, Point e)
		{
			var line = new Line(s, e);
			var direction = e - s;
			var point = direction.UnitVector();
			for (int i = 0; i < areas.Count; i++)
			{
				// Point-like areas lying on s or e are kept as they are.
				if (areas[i].s.IsNear(areas[i].e) && (s.IsNear(areas[i].s) || e.IsNear(areas[i].e)))
				{
					continue;
				}
				// Areas with both ends farther than 0.001 from line by Line.Distance are dropped.
				if (line.Distance(areas[i].s) > 0.001 && line.Distance(areas[i].e) > 0.001)
				{
					areas.RemoveAt(i);
					i--;
					continue;
				}
				var s2 = areas[i].s;
				var interpolaterS = line.GetProjectInterpolater(s2);
				var e2 = areas[i].e;
				var interpolaterE = line.GetProjectInterpolater(e2);
				// Drop areas lying wholly before s or past e, with the same 0.001 tolerance as
				// HideArea.IsOnLine.
				if (interpolaterE < -0.001 || interpolaterS > 1.001)
				{
					areas.RemoveAt(i);
					i--;
					continue;
				}
				areas[i].Sort(point);
				// Ends beyond the segment are clamped to s or e; ends within it are replaced by
				// Line.ProjectOnSegment.
				if (interpolaterS < -0.001)
				{
					areas[i].S = s;
				}
				else
				{
					var s3 = areas[i].s;
					var vector = line.ProjectOnSegment(s3);
					areas[i].S = vector;
				}
				if (interpolaterE > 1.001)
				{
					areas[i].E = e;
				}
				else
				{
					var e3 = areas[i].e;
					var vector2 = line.ProjectOnSegment(e3);
					areas[i].E = vector2;
				}
				// An area that clipping collapsed to a point stays only when it touches s or e.
				if (areas[i].s.IsNear(areas[i].e))
				{
					if (!s.IsNear(areas[i].s) && !e.IsNear(areas[i].e))
					{
						areas.RemoveAt(i);
						i--;
					}
				}
			}
			// Copies are re-added through Add(HideArea, Point), so the result is sorted along s to
			// e and overlapping pieces merge.
			var list = areas;
			areas = new List<HideArea>();
			foreach (var area in list)
			{
				Add(new HideArea(area.s, area.e), point);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Reorders the list through the polyline Add. A sweep along the polyline then discards
		/// areas that are off it, no longer than 0.001, or start before the last kept area ends. A
		/// null list is left alone.
		/// </summary>
		public void ReviceAreas(PointArray points)
		{
			var list = areas;
			if (list == null)
			{
				GC.KeepAlive(this);
				return;
			}
			areas = new List<HideArea>();
			foreach (var area in list)
			{
				Add(area.s, area.e, points);
			}
			// keptEnd holds how far along the polyline the last kept stretch ends, so later stretches
			// that start before it are dropped.
			var keptEnd = -1.0;
			for (int i = 0; i < areas.Count; i++)
			{
				// Point-like areas on the polyline's first or last point skip the sweep and are
				// kept; every other area is checked.
				if (!areas[i].s.IsNear(areas[i].e) || (!areas[i].s.IsNear(points[0]) && !areas[i].e.IsNear(points[points.Count - 1])))
				{
					var flexibleLength = GetFlexibleLength(points, areas[i].s);
					var flexibleLength2 = GetFlexibleLength(points, areas[i].e);
					if (!(flexibleLength < 0.0) && !(flexibleLength2 < 0.0))
					{
						// An end that comes less than 0.001 after the start removes the area.
						if (flexibleLength2 < flexibleLength + 0.001)
						{
							areas.RemoveAt(i);
							i--;
						}
						else if (flexibleLength < keptEnd)
						{
							areas.RemoveAt(i);
							i--;
						}
						else
						{
							keptEnd = flexibleLength2;
						}
					}
					else
					{
						areas.RemoveAt(i);
						i--;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Walks the polyline one segment at a time and adds up the full lengths of earlier
		/// segments. It stops at the first segment whose Line.IsOnLine accepts the point and adds
		/// the straight distance from that segment's start. It returns -1 when no segment accepts
		/// the point, including when points holds fewer than two entries. For (0,0,0), (10,0,0),
		/// (10,10,0) and point (10,4,0) that is 10 + 4 = 14, provided the first segment rejects the
		/// point.
		/// </summary>
		public double GetFlexibleLength(PointArray points, Point point)
		{
			double walked = 0.0;
			for (int i = 0; i < points.Count - 1; i++)
			{
				int next = i + 1;
				var e = points[next];
				var s = points[i];
				var line = new Line(s, e);
				if (line.IsOnLine(point))
				{
					double value = points[i].Distance(point) + walked;
					GC.KeepAlive(this);
					return value;
				}
				walked = line.Length() + walked;
			}
			GC.KeepAlive(this);
			return -1.0;
		}

		/// <summary>
		/// Cuts the span s-e out of areas whose ends fall on it. An area with both ends on the span
		/// is removed. One with a single end on it moves that end to whichever span end the sign of
		/// ComponentsOfVector picks against the area's direction. An area that holds the span only
		/// in its interior is unchanged, since neither of its ends lies on it.
		/// </summary>
		public void Delete(Point s, Point e)
		{
			if (areas == null || areas.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}
			var area = new HideArea();
			area.S = s;
			area.E = e;
			for (int i = 0; i < areas.Count; i++)
			{
				if (area.IsOnLine(areas[i].s))
				{
					if (area.IsOnLine(areas[i].e))
					{
						areas.RemoveAt(i);
						i--;
					}
					else
					{
						var offset = area.s - areas[i].s;
						var difference = areas[i].e - areas[i].s;
						var direction = difference.UnitVector();
						if (direction.ComponentsOfVector(offset) > 0.0)
						{
							areas[i].S = area.s;
						}
						else
						{
							areas[i].S = area.e;
						}
					}
				}
				else if (area.IsOnLine(areas[i].e))
				{
					var offset = area.s - areas[i].e;
					var difference = areas[i].s - areas[i].e;
					var direction = difference.UnitVector();
					if (direction.ComponentsOfVector(offset) > 0.0)
					{
						areas[i].E = area.s;
					}
					else
					{
						areas[i].E = area.e;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// An index at or past Count is ignored; a negative one throws from List&lt;T&gt;.
		/// </summary>
		public void RemoveAt(int index)
		{
			var list = areas;
			if (index < list.Count)
			{
				areas.RemoveAt(index);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Moves only the first end found near oldPoint, scanning areas in order and testing s
		/// before e; a point-like area moves both ends so it stays a point.
		/// </summary>
		public void MovePoint(Point oldPoint, Point newPoint)
		{
			for (int i = 0; i < Count; i++)
			{
				if (areas[i].s.IsNear(areas[i].e))
				{
					if (areas[i].s.IsNear(oldPoint))
					{
						areas[i].S = newPoint;
						areas[i].E = newPoint;
						break;
					}
				}
				else
				{
					if (areas[i].s.IsNear(oldPoint))
					{
						areas[i].S = newPoint;
						break;
					}
					if (areas[i].e.IsNear(oldPoint))
					{
						areas[i].E = newPoint;
						break;
					}
				}
			}
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool MovePoint(int index, string side, Point vector)
        {
            if (index >= 0 && index < areas.Count)
            {
                if (!areas[index].MovePoint(side, vector))
                {
                    areas.RemoveAt(index);
                    GC.KeepAlive(this);
                    return false;
                }
                return true;
            }
            GC.KeepAlive(this);
            return false;
            
        }

		/// <summary>
		/// Ends matching endPointS or endPointE snap to line.S or line.E. Any other end moves to
		/// line2.S, where Line.GetCrossPoint meets line with the line through that end and the end
		/// plus Point.ZVector. When GetCrossPoint reports no crossing, that end stays where it is.
		/// line2 is reused for every call.
		/// </summary>
		public void Tilt(Line line, Point endPointS, Point endPointE)
		{
            var list = areas;
            if (list != null)
            {
                Line line2 = default(Line);
                foreach (HideArea item in list)
                {
                    if (item.s.IsNear(endPointS))
                    {
                        item.S = line.S;
                    }
                    else if (item.s.IsNear(endPointE))
                    {
                        item.S = line.E;
                    }
                    else
                    {
                        var topS = item.s + Point.ZVector;
                        if (Line.GetCrossPoint(item.s, topS, line.S, line.E, ref line2))
                        {
                            item.S = line2.S;
                        }
                    }

                    if (item.e.IsNear(endPointS))
                    {
                        item.E = line.S;
                    }
                    else if (item.e.IsNear(endPointE))
                    {
                        item.E = line.E;
                    }
                    else
                    {
                        var topE = item.e + Point.ZVector;
                        if (Line.GetCrossPoint(item.e, topE, line.S, line.E, ref line2))
                        {
                            item.E = line2.S;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

		/// <summary>
		/// Sets Z of both ends of every area to height and writes them back through the setters.
		/// </summary>
		public void AdjustHeight(double height)
		{
            var list = areas;
            if (list != null)
            {
                foreach (HideArea item in list)
                {
                    var point = item.s;
                    point.Z = height;
                    item.S = point;
                    point = item.e;
                    point.Z = height;
                    item.E = point;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds a new HideArea from each area's fields, so the clone shares no HideArea objects
        /// and its RevicedS and RevicedE equal the copied ends; a null list stays null.
        /// </summary>
        public HideAreaList Clone()
        {
            var hideAreaList = new HideAreaList();
            if (areas != null)
            {
                hideAreaList.areas = new List<HideArea>();
                foreach (var hideArea in areas)
                {
                    var e = hideArea.e;
                    var s = hideArea.s;
                    hideAreaList.areas.Add(new HideArea(s, e));
                }
            }
            GC.KeepAlive(this);
            return hideAreaList;
        }

		/// <summary>
		/// Reads key + "Count" areas, each under the prefix key + "Area.{i}."; with key "H." the
		/// first area comes from "H.Area.0.S" and "H.Area.0.E".
		/// </summary>
		public void Read(DictionaryReader reader, [MarshalAs(UnmanagedType.LPWStr)] string key)
		{
			// Reading always builds a fresh list, even when Count is missing and count stays 0.
			areas = new List<HideArea>();
			int count = 0;
			reader.ReadInt32(key + "Count", ref count);

            for (int i = 0; i < count; i++)
            {
                var area = new HideArea();
                area.Read(reader, key + string.Format("Area.{0}.", i));

                areas.Add(area);
            }

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes each area under the same prefixes Read uses, then key + "Count" with the number
		/// written, which is 0 for a null list.
		/// </summary>
		public void Write(DictionaryWriter writer, [MarshalAs(UnmanagedType.LPWStr)] string key)
		{
			int areaNo = 0;
			var list = areas;
			if (list != null)
			{
				foreach (var area in list)
				{
					area.Write(writer, key + string.Format("Area.{0}.", areaNo));
					areaNo++;
				}
			}
			writer.WriteInt32(key + "Count", areaNo);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Passes each end through Point.Reverse with the three flags and stores it back through
		/// the setters; list order is unchanged.
		/// </summary>
		public void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
		{
			var list = areas;
			if (list != null)
			{
				foreach (var area in list)
				{
					var s = area.s;
					s.Reverse(x, y, z);
					area.S = s;
					s = area.e;
					s.Reverse(x, y, z);
					area.E = s;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Swaps the ends of every area and reverses the list, so a list ordered along a direction
		/// becomes ordered along the opposite one.
		/// </summary>
		public void Reverse()
		{
            var list = areas;
            if (list != null)
            {
                foreach (var area in list)
                {
                    area.Reverse();
                }
                areas.Reverse();
            }
            GC.KeepAlive(this);
        }

		/// <summary>
		/// Translates both ends of every area by vector through the setters, keeping RevicedS and
		/// RevicedE in step.
		/// </summary>
		public void Move(Point vector)
		{
			var list = areas;
			if (list != null)
			{
				foreach (var area in list)
				{
					var s = area.s;
					var e = area.e;
					var moved = s + vector;
					area.S = moved;
					moved = e + vector;
					area.E = moved;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Multiplies both ends by mat as point * matrix and stores them through the setters.
		/// </summary>
		public void Rotate(Matrix mat)
		{
			var list = areas;
			if (list != null)
			{
				foreach (var area in list)
				{
					var s = area.s;
					var e = area.e;
					var rotated = s * mat;
					area.S = rotated;
					rotated = e * mat;
					area.E = rotated;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Multiplies both ends by scale and stores them through the setters.
		/// </summary>
		public void Scale(double scale)
		{
			var list = areas;
			if (list != null)
			{
				foreach (var area in list)
				{
					var s = area.s;
					var e = area.e;
					var scaled = s * scale;
					area.S = scaled;
					scaled = e * scale;
					area.E = scaled;
				}
			}
			GC.KeepAlive(this);
		}
	}
}
