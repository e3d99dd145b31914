/*
 * Indexes values by 3D axis-aligned boxes on a uniform grid of cubic cells of side pitch, held as
 * nested dictionaries keyed by x, y and z cell index. Add records the item in every cell its box
 * touches. GetList visits the cells of a slightly enlarged query box and returns each touching
 * value once. Matching is by cell only, so the results are candidates whose boxes share a cell
 * with the query, not exact intersections.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools
{
	public class RangeMap<TValue>
	{
		private class Item
		{
			public int MinX;
			public int MinY;
			public int MinZ;
			public int MaxX;
			public int MaxY;
			public int MaxZ;
			public TValue Value;
		}



		private double pitch;
		private double eps;
		private Dictionary<int, Dictionary<int, Dictionary<int, List<Item>>>> items;



		public RangeMap()
		{
			this.pitch = 5000.0;
			this.eps = 0.001;
			items = new Dictionary<int, Dictionary<int, Dictionary<int, List<Item>>>>();
		}
		public RangeMap(double pitch, double eps)
		{
			this.pitch = pitch;
			this.eps = eps;
			items = new Dictionary<int, Dictionary<int, Dictionary<int, List<Item>>>>();
		}

		/// <summary>
		/// The number of cells grows with box size. With pitch 5000, a box from (0,0,0) to
		/// (12000,1000,1000) gives X cells 0..2 and a single Y and Z cell, so the item is listed in
		/// 3 cells.
		/// </summary>
		public void Add(Point p1, Point p2, TValue value)
		{
			Point minPoint = Point.Minimize(p1, p2);
			Point maxPoint = Point.Maximize(p1, p2);

			Item item = new Item();
			item.MinX = ToIndex(minPoint.X, pitch);
			item.MinY = ToIndex(minPoint.Y, pitch);
			item.MinZ = ToIndex(minPoint.Z, pitch);
			item.MaxX = ToIndex(maxPoint.X, pitch);
			item.MaxY = ToIndex(maxPoint.Y, pitch);
			item.MaxZ = ToIndex(maxPoint.Z, pitch);
			item.Value = value;

			for(int x = item.MinX; x <= item.MaxX; x++)
			{
				if(!items.ContainsKey(x))
				{
					items[x] = new Dictionary<int, Dictionary<int, List<Item>>>();
				}
				Dictionary<int, Dictionary<int, List<Item>>> map_X = items[x];

				for(int y = item.MinY; y <= item.MaxY; y++)
				{
					if(!map_X.ContainsKey(y))
					{
						map_X[y] = new Dictionary<int, List<Item>>();
					}
					Dictionary<int, List<Item>> map_X_Y = map_X[y];

					for(int z = item.MinZ; z <= item.MaxZ; z++)
					{
						if(!map_X_Y.ContainsKey(z))
						{
							map_X_Y[z] = new List<Item>();
						}
						map_X_Y[z].Add(item);
					}
				}
			}

			GC.KeepAlive(this);
		}

		public List<TValue> GetList(Point p1, Point p2)
		{
			Point minPoint = Point.Minimize(p1, p2);
			Point maxPoint = Point.Maximize(p1, p2);

			// Widening the query by eps lets a box that ends exactly on a cell boundary also reach
			// the neighbouring cell. With pitch 5000, a minimum of 2500 maps to cell 1, but
			// 2499.999 maps to cell 0.
			var eps2 = this.eps;
			minPoint.X -= eps2;
			minPoint.Y -= eps2;
			minPoint.Z -= eps2;
			maxPoint.X += eps2;
			maxPoint.Y += eps2;
			maxPoint.Z += eps2;

			List<TValue> result = new List<TValue>();
			int minX = ToIndex(minPoint.X, pitch);
			int minY = ToIndex(minPoint.Y, pitch);
			int minZ = ToIndex(minPoint.Z, pitch);
			int maxX = ToIndex(maxPoint.X, pitch);
			int maxY = ToIndex(maxPoint.Y, pitch);
			int maxZ = ToIndex(maxPoint.Z, pitch);

			long dxCount = 0;
			for(int x = minX; x <= maxX; x++, dxCount++)
			{
				if(!items.ContainsKey(x))
				{
					continue;
				}
				Dictionary<int, Dictionary<int, List<Item>>> map_X = items[x];

				for(int y = minY; y <= maxY; y++)
				{
					if(!map_X.ContainsKey(y))
					{
						continue;
					}
					Dictionary<int, List<Item>> map_X_Y = map_X[y];

					for(int z = minZ; z <= maxZ; z++)
					{
						if(!map_X_Y.ContainsKey(z))
						{
							continue;
						}
						List<Item> map_X_Y_Z = map_X_Y[z];

						foreach(var item in map_X_Y_Z)
						{
							// Keeps each item once by taking it only at the first cell it shares
							// with the query on each axis. That is the item's own minimum cell (an
							// item is never listed below MinX, so MinX >= x means equality), or
							// else the query's first column, row or layer.
							if(item.MinX >= x || dxCount == 0)
							{
								if(item.MinY >= y || y <= minY)
								{
									if(item.MinZ >= z || z <= minZ)
									{
										result.Add(item.Value);
									}
								}
							}
						}
					}
				}
			}

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Rounds half away from zero, so cell k covers values near k*pitch. With pitch 5000, 7400
		/// gives 1, 7600 gives 2 and -7600 gives -2.
		/// </summary>
		private static int ToIndex(double value, double pitch)
		{
			double valuePerPitch = value / pitch;
			if(valuePerPitch < 0)
			{
				return (int)(valuePerPitch - 0.5);
			}
			else
			{
				return (int)(valuePerPitch + 0.5);
			}
		}
	}
}
