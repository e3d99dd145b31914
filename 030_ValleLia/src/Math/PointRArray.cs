/*
 * Keeps points paired with one radius each in two parallel collections, and each mutating method
 * updates both so index i always refers to the same point and radius. Cleanup passes drop
 * near-duplicate neighbours, then middle points that Line.IsOnLine accepts, removing the matching
 * radius each time. GC.KeepAlive(this) keeps the instance reachable until each member finishes.
 */
using System;

namespace ValleLia.Math
{
	public class PointRArray
	{
		private PointArray points;

		/// <summary>
		/// Same length and order as points: radiusList[i] belongs to points[i].
		/// </summary>
		private System.Collections.Generic.List<double> radiusList;

		public int Count
		{
			get
			{
				int count = points.Count;
				GC.KeepAlive(this);
				return count;
			}
		}

		/// <summary>
		/// The indexer, named RadiusAt, returns the radius, whereas get_Item returns the point.
		/// </summary>
		public double get_Radius(int index) { return this[index]; }
		[System.Runtime.CompilerServices.IndexerName("RadiusAt")]
		public double this[int index]
		{
			get
			{
				double result = radiusList[index];
				GC.KeepAlive(this);
				return result;
			}
		}

		public PointArray PointArray => points;

		public Point get_Item(int index)
		{
			Point result = points[index];
			GC.KeepAlive(this);
			return result;
		}

		public void set_Item(int index, Point p)
		{
			points[index] = p;
			GC.KeepAlive(this);
		}

		public PointRArray()
		{
			points = new PointArray();
			radiusList = new System.Collections.Generic.List<double>();
		}

		/// <summary>
		/// Appends both of p's collections, so the pairing holds as long as p's own lists line up.
		/// </summary>
		public void Add(PointRArray p)
		{
			points.Add(p.points);
			radiusList.AddRange(p.radiusList);
			GC.KeepAlive(this);
		}

		public void Add(Point p, double r)
		{
			points.Add(p);
			radiusList.Add(r);
			GC.KeepAlive(this);
		}

		public void Insert(int index, Point p, double r)
		{
			points.Insert(index, p);
			radiusList.Insert(index, r);
			GC.KeepAlive(this);
		}

		public void RemoveAt(int index)
		{
			points.RemoveAt(index);
			radiusList.RemoveAt(index);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Scans adjacent pairs. When points[previous] − points[current] passes IsNear(epsilon),
		/// the earlier point goes if the later radius is positive, otherwise the later one does.
		/// Both indices then step back so the same position is rechecked. Example: A, B, C with A
		/// and B close and B's radius 0 removes B, then compares A with C.
		/// </summary>
		public void RemoveNearPoint(double epsilon)
		{
			int current = 1;
			if (1 < points.Count)
			{
				int previous = 0;
				do
				{
					Point point = default(Point);
					point = points[current];
					Point point2 = default(Point);
					point2 = points[previous] - point;
					if (point2.IsNear(epsilon))
					{
						if (radiusList[current] > 0.0)
						{
							points.RemoveAt(previous);
							radiusList.RemoveAt(previous);
						}
						else
						{
							points.RemoveAt(current);
							radiusList.RemoveAt(current);
						}
						current--;
						previous--;
					}
					current++;
					previous++;
				}
				while (current < points.Count);
			}
			GC.KeepAlive(this);
		}

		public void RemoveNearPoint()
		{
			RemoveNearPoint(0.001);
		}

		/// <summary>
		/// Removes near points first, then slides a three-point window and drops the middle point
		/// and its radius when Line.IsOnLine accepts it, retesting the new middle after each
		/// removal.
		/// </summary>
		public void RemoveOnLinePoint(double epsilon)
		{
			RemoveNearPoint(epsilon);
			int last = 2;
			if (2 < points.Count)
			{
				int middle = 1;
				do
				{
					Point p = points[last - 2];
					Point p2 = default(Point);
					Point pIn = points[middle];
					p2 = points[last];
					if (Line.IsOnLine(p, p2, pIn, epsilon))
					{
						points.RemoveAt(middle);
						radiusList.RemoveAt(middle);
						last--;
						middle--;
					}
					last++;
					middle++;
				}
				while (last < points.Count);
			}
			GC.KeepAlive(this);
		}

		public void RemoveOnLinePoint()
		{
			RemoveOnLinePoint(0.001);
		}
	}
}
