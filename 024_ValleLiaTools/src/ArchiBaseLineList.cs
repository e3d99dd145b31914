using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// 建築基準線リスト
	/// </summary>
	public class ArchiBaseLineList
	{
		///<summary>
		///項目
		///</summary>
		public class Item
		{
			///<summary>
			///項目 ID
			///</summary>
			public uint ID;

			///<summary>
			///項目名称
			///</summary>
			public string Name;

			///<summary>
			///始点
			///</summary>
			public Point Point;

			///<summary>
			///ベクトル
			///</summary>
			public Point Vector;
		}

		///<summary>
		///項目比較クラス
		///</summary>
		public class ItemComparer: IComparer<Item>
		{
			private bool yComp;

			///<summary>
			///コンストラクタ
			///</summary>
			public ItemComparer(bool yComp)
			{
				this.yComp = yComp;
			}

			#region IComparer<Item> メンバ

			///<summary>
			///比較を行う
			///</summary>
			///<param name="x">比較値 X</param>
			///<param name="y">比較値 Y</param>
			///<returns>大小関係</returns>
			public virtual int Compare(Item x, Item y)
			{
				if (x == null)
				{
					int result = 0;

					if (y != null)
					{
						// ~0 is -1, so a null item sorts before any non-null item, and two nulls
						// compare equal.
						result = ~0;
					}

					return result;
				}

				if (y == null)
				{
					return 1;
				}

				// Items are ordered by the start point only: Y for the Y-list comparer, X for the
				// X-list comparer. The vector is ignored.
				if (yComp)
				{
					double value = x.Point.Y;
					int result1 = value.CompareTo(y.Point.Y);
					GC.KeepAlive(this);
					return result1;
				}
				else
				{
					double value = x.Point.X;
					int result1 = value.CompareTo(y.Point.X);
					GC.KeepAlive(this);
					return result1;
				}
			}

			#endregion
		}

		List<Item> xItems;
		List<Item> yItems;

		///<summary>
		///構築
		///</summary>
		public ArchiBaseLineList()
		{
			xItems = new List<Item>();
			yItems = new List<Item>();
		}

		///<summary>
		///X ベクトル件数
		///</summary>
		public int CountX
		{
			get
			{
				int result = xItems.Count;
				GC.KeepAlive(this);
				return result;
			}
		}

		///<summary>
		///No で指定した X ベクトル建築基準線項目
		///</summary>
		///<param name="no">No</param>
		///<returns>ベクトル建築基準線項目</returns>
		public Item get_ItemX(Int32 no)
		{
			Item result = xItems[no];
			GC.KeepAlive(this);
			return result;
		}

		///<summary>
		///Y ベクトル件数
		///</summary>
		public int CountY
		{
			get
			{
				int result = yItems.Count;
				GC.KeepAlive(this);
				return result;
			}
		}

		///<summary>
		///No で指定した Y ベクトル建築基準線項目
		///</summary>
		public Item get_ItemY(Int32 no)
		{
			return this[no];
		}

		[System.Runtime.CompilerServices.IndexerName("ItemYAt")]
		public Item this[int no]
		{
			get
			{
				Item result = yItems[no];
				GC.KeepAlive(this);
				return result;
			}
		}

		///<summary>
		///項目を追加する
		///</summary>
		///<param name="id">ID</param>
		///<param name="name">項目名称</param>
		///<param name="point">始点</param>
		///<param name="vector">ベクトル</param>
		public void Add(uint id, string name, Point point, Point vector)
		{
			Item item = new Item();
			item.ID = id;
			item.Name = name;
			item.Point = point;
			item.Vector = vector;

			// The vector's own test decides which list the item joins. Anything that is not X type
			// goes to the Y list.
			if (vector.IsArchiBaseLineXType())
			{
				xItems.Add(item);
			}
			else
			{
				yItems.Add(item);
			}

			GC.KeepAlive(this);
		}

		///<summary>
		///X ベクトル項目を追加する
		///</summary>
		///<param name="id">ID</param>
		///<param name="name">項目名称</param>
		///<param name="point">始点</param>
		///<param name="vector">ベクトル</param>
		public void AddX(uint id, string name, Point point, Point vector)
		{
			Item item = new Item();
			item.ID = id;
			item.Name = name;
			item.Point = point;
			item.Vector = vector;
			xItems.Add(item);
			GC.KeepAlive(this);
		}

		///<summary>
		///Y ベクトル項目を追加する
		///</summary>
		///<param name="id">ID</param>
		///<param name="name">項目名称</param>
		///<param name="point">始点</param>
		///<param name="vector">ベクトル</param>
		public void AddY(uint id, string name, Point point, Point vector)
		{
			Item item = new Item();
			item.ID = id;
			item.Name = name;
			item.Point = point;
			item.Vector = vector;
			yItems.Add(item);
			GC.KeepAlive(this);
		}

		///<summary>
		///クリア
		///</summary>
		public void Clear()
		{
			xItems.Clear();
			yItems.Clear();
			GC.KeepAlive(this);
		}

		///<summary>
		///点に一番近い建築基準線による X 位置を文字列で得る
		///</summary>
		///<param name="point">点</param>
		///<param name="digits">有効数字桁数</param>
		///<returns>X 位置文字列</returns>
		public string GetXPositionText(Point point, int digits)
		{
			string result;
			string nearName = null;
			Double nearLen = 0.0;
			Point nearVec = new Point();

			if (this.GetNearX(point, ref nearName, ref nearLen, ref nearVec))
			{
				// nearVec points from the grid line to the point, so its sign tells which side the
				// point lies on. For example, name A with the point 1500 to the negative X side
				// gives "A-1500".
				if (nearVec.X < 0.0)
				{
					result = string.Format("{0}-{1}", nearName, Calc.Round(nearLen, digits));
				}
				else
				{
					result = string.Format("{0}+{1}", nearName, Calc.Round(nearLen, digits));
				}
			}
			else
			{
				// With no X grid lines the raw X coordinate is shown, with no name or sign.
				result = string.Format("{0}", Calc.Round(point.X, digits));
			}

			GC.KeepAlive(this);
			return result;
		}

		///<summary>
		///点に一番近い建築基準線による X 位置を文字列で得る
		///</summary>
		///<param name="point">点</param>
		///<returns>X 位置文字列</returns>
		public string GetXPositionText(Point point)
		{
			return GetXPositionText(point, 0);
		}

		///<summary>
		///点に一番近い建築基準線による Y 位置を文字列で得る
		///</summary>
		///<param name="point">点</param>
		///<param name="digits">有効数字桁数</param>
		///<returns>Y 位置文字列</returns>
		public string GetYPositionText(Point point, int digits)
		{
			string result;
			string nearName = null;
			Double nearLen = 0.0;
			Point nearVec = new Point();

			if (this.GetNearY(point, ref nearName, ref nearLen, ref nearVec))
			{
				if (nearVec.Y < 0.0)
				{
					result = string.Format("{0}-{1}", nearName, Calc.Round(nearLen, digits));
				}
				else
				{
					result = string.Format("{0}+{1}", nearName, Calc.Round(nearLen, digits));
				}
			}
			else
			{
				result = string.Format("{0}", Calc.Round(point.Y, digits));
			}

			GC.KeepAlive(this);
			return result;
		}

		///<summary>
		///点に一番近い建築基準線による Y 位置を文字列で得る
		///</summary>
		///<param name="point">点</param>
		///<returns>Y 位置文字列</returns>
		public string GetYPositionText(Point point)
		{
			return GetYPositionText(point, 0);
		}

		///<summary>
		///固有点から一番近い基準線交点を得る
		///</summary>
		///<param name="points">基準線交点</param>
		///<returns>一番近い基準線交点</returns>
		public Point GetClosestPoint(IEnumerable<Point> points)
		{
			// Null or empty input returns Point.Empty rather than throwing.
			if (points != null && points.Count() != 0)
			{
				// 同じ位置にある固有点を除外
				List<Point> list = new List<Point>();

				foreach (Point p in points)
				{
					bool found = false;

					foreach (Point lp in list)
					{
						// Points within IsNearXY of one already kept count as duplicates. The
						// first one seen is kept.
						if (lp.IsNearXY(p))
						{
							found = true;
							break;
						}
					}

					if (!found)
					{
						list.Add(p);
					}
				}

				// 長さでソート
				SortedDictionary<double, List<Point>> dictionary = new SortedDictionary<double, List<Point>>();

				foreach (Point p in list)
				{
					double length;

					if (xItems.Count == 0 && yItems.Count == 0)
					{
						// With no grid lines at all, the distance from the origin is used instead.
						length = p.LengthXY();
					}
					else
					{
						double l = 0.0;
						string name = null;
						Point vec = new Point();
						this.GetNearX(p, ref name, ref l, ref vec);
						// The distance to the nearest X line plus the distance to the nearest Y
						// line. If only one list has items, the other call leaves l unchanged, so
						// that distance is counted twice.
						length = l + 0.0;
						name = null;
						vec = new Point();
						this.GetNearY(p, ref name, ref l, ref vec);
						length = l + length;
					}

					// Rounding to 6 decimals lets distances that differ only by float noise share
					// a key. The SortedDictionary then puts the smallest first.
					double key = System.Math.Round(length, 6);

					if (!dictionary.ContainsKey(key))
					{
						dictionary.Add(key, new List<Point>());
					}

					dictionary[key].Add(p);
				}

				double minlength = dictionary.Keys.First();
				List<Point> pts = dictionary[minlength];

				if (pts.Count == 1)
				{
					return pts[0];
				}
				else
				{
					Point min = pts[0];

					// Ties at the minimum distance go to the smallest X, then the smallest Y, so
					// the result does not depend on input order.
					for (int i = 1; i < pts.Count; i++)
					{
						Point cp = pts[i];
						double v0 = cp.X;
						double v1 = min.X;

						if (v0 < v1 || v0 == v1 && cp.Y < min.Y)
						{
							min = cp;
						}
					}

					return min;
				}
			}
			else
			{
				return Point.Empty;
			}
		}

		///<summary>
		///X 位置文字列を得る
		///</summary>
		///<param name="point">点</param>
		///<param name="pitch">表示ラインピッチ</param>
		///<returns>X 建築基準線名 -, + X に丸めた値</returns>
		public string[] GetXPositionTexts(Point point, double pitch)
		{
			string[] s = new string[3];
			string nearName = null;
			Double nearLen = 0.0;
			Point nearVec = new Point();

			if (this.GetNearX(point, ref nearName, ref nearLen, ref nearVec))
			{
				s[0] = nearName;

				if (nearVec.X < 0.0)
				{
					s[1] = "-";
				}
				else
				{
					s[1] = "+";
				}

				// Rounds the distance to the nearest multiple of pitch, with halves rounded up.
				// For example, pitch 100 and distance 149 gives 100, and 150 gives 200. A pitch of
				// 0 divides by zero.
				Double vpos = Calc.RoundDown((pitch * 0.5 + nearLen) / pitch, 0) * pitch;
				s[2] = vpos.ToString();
			}
			else
			{
				// Without grid lines the raw coordinate is rounded to pitch instead, and the name
				// and sign slots are empty strings.
				Double vpos = Calc.RoundDown((point.X + pitch * 0.5) / pitch, 0) * pitch;
				s[0] = "";
				s[1] = "";
				s[2] = vpos.ToString();
			}

			GC.KeepAlive(this);
			return s;
		}

		///<summary>
		///Y 位置文字列を得る
		///</summary>
		///<param name="point">点</param>
		///<param name="pitch">表示ラインピッチ</param>
		///<returns>Y 建築基準線名 -, + Y に丸めた値</returns>
		public string[] GetYPositionTexts(Point point, double pitch)
		{
			string[] s = new string[3];
			string nearName = null;
			Double nearLen = 0.0;
			Point nearVec = new Point();

			if (this.GetNearY(point, ref nearName, ref nearLen, ref nearVec))
			{
				s[0] = nearName;

				if (nearVec.Y < 0.0)
				{
					s[1] = "-";
				}
				else
				{
					s[1] = "+";
				}

				// Same nearest-multiple-of-pitch rounding as the X version, applied to the
				// distance from the nearest Y line.
				Double vpos = Calc.RoundDown((pitch * 0.5 + nearLen) / pitch, 0) * pitch;
				s[2] = vpos.ToString();
			}
			else
			{
				Double vpos = Calc.RoundDown((point.Y + pitch * 0.5) / pitch, 0) * pitch;
				s[0] = "";
				s[1] = "";
				s[2] = vpos.ToString();
			}

			GC.KeepAlive(this);
			return s;
		}

		///<summary>
		///点の位置文字列を得る
		///</summary>
		///<param name="point">点</param>
		///<param name="digits">有効数字桁数</param>
		///<returns>位置文字列</returns>
		public string GetPositionText(Point point, int digits)
		{
			string separator = " , ";
			string s = GetXPositionText(point, digits) + separator + GetYPositionText(point, digits);
			GC.KeepAlive(this);
			return s;
		}

		/// <summary>
		/// 名前で指定した X ベクトルを持つ項目を取得する
		/// </summary>
		/// <param name="name">名前</param>
		/// <returns>X ベクトルを持つ項目</returns>
		public Item GetItemX(string name)
		{
			foreach (Item it in xItems)
			{
				// The match is exact and case-sensitive. The first item with the name wins, and no
				// match returns null.
				if (it.Name == name)
				{
					GC.KeepAlive(this);
					return it;
				}
			}

			return null;
		}

		/// <summary>
		/// 名前で指定した Y ベクトルを持つ項目を取得する
		/// </summary>
		/// <param name="name">名前</param>
		/// <returns>Y ベクトルを持つ項目</returns>
		public Item GetItemY(string name)
		{
			foreach (Item it in yItems)
			{
				if (it.Name == name)
				{
					GC.KeepAlive(this);
					return it;
				}
			}

			return null;
		}

		///<summary>
		///点に一番近い線の次の建築基準線 X 項目を得る
		///<para>点と鉛直に交差するもの X 基準線のみを対象とする</para>
		///</summary>
		///<param name="point">点</param>
		///<returns>次の X 建築基準線項目</returns>
		public Item GetNextItemX(Point point)
		{
			Item result = null;
			Double length = 0.0;

			foreach (Item it in xItems)
			{
				Point start = it.Point;
				Point close = start + it.Vector;
				Point prpoint = Line.ProjectXY(start, close, point);
				Point vec = prpoint - point;

				// Only lines whose projection lies at or beyond the point in +X are considered. A
				// line passing through the point (length near zero) is skipped, so the result is
				// strictly the next line.
				if (vec.X >= 0.0)
				{
					double len = vec.LengthXY();

					if (!Calc.IsNearZero(len))
					{
						if ((result == null) || (len < length))
						{
							result = it;
							length = len;
						}
					}
				}
			}

			GC.KeepAlive(this);
			return result;
		}

		///<summary>
		///点に一番近い線の前の建築基準線 X 項目を得る
		///<para>点と鉛直に交差するもの X 基準線のみを対象とする</para>
		///</summary>
		///<param name="point">点</param>
		///<returns>前の X 建築基準線項目</returns>
		public Item GetPrevItemX(Point point)
		{
			Item result = null;
			Double length = 0.0;

			foreach (Item it in xItems)
			{
				Point start = it.Point;
				Point close = start + it.Vector;
				Point prpoint = Line.ProjectXY(start, close, point);
				Point vec = prpoint - point;

				// The mirror of the next-item search: only lines at or before the point in X,
				// excluding any line through the point itself.
				if (vec.X <= 0.0)
				{
					double len = vec.LengthXY();

					if (!Calc.IsNearZero(len))
					{
						if ((result == null) || (len < length))
						{
							result = it;
							length = len;
						}
					}
				}
			}

			GC.KeepAlive(this);
			return result;
		}

		///<summary>
		///点に一番近い線の次の建築基準線 Y 項目を得る
		///<para>点と水平に交差するもの Y 基準線のみを対象とする</para>
		///</summary>
		///<param name="point">点</param>
		///<returns>次の Y 建築基準線項目</returns>
		public Item GetNextItemY(Point point)
		{
			Item result = null;
			Double length = 0.0;

			foreach (Item it in yItems)
			{
				Point start = it.Point;
				Point close = start + it.Vector;
				Point prpoint = Line.ProjectXY(start, close, point);
				Point vec = prpoint - point;

				// Only lines at or beyond the point in +Y are considered. A line through the point
				// is skipped.
				if (vec.Y >= 0.0)
				{
					double len = vec.LengthXY();

					if (!Calc.IsNearZero(len))
					{
						if ((result == null) || (len < length))
						{
							result = it;
							length = len;
						}
					}
				}
			}

			GC.KeepAlive(this);
			return result;
		}

		///<summary>
		///点に一番近い線の前の建築基準線 Y 項目を得る
		///<para>点と水平に交差するもの Y 基準線のみを対象とする</para>
		///</summary>
		///<param name="point">点</param>
		///<returns>前の Y 建築基準線項目</returns>
		public Item GetPrevItemY(Point point)
		{
			Item result = null;
			Double length = 0.0;

			foreach (Item it in yItems)
			{
				Point start = it.Point;
				Point close = start + it.Vector;
				Point prpoint = Line.ProjectXY(start, close, point);
				Point vec = prpoint - point;

				// Only lines at or before the point in Y are considered. A line through the point
				// is skipped.
				if (vec.Y <= 0.0)
				{
					double len = vec.LengthXY();

					if (!Calc.IsNearZero(len))
					{
						if ((result == null) || (len < length))
						{
							result = it;
							length = len;
						}
					}
				}
			}

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 指定した X Y 軸からなる建築基準線の交点を返す
		/// </summary>
		/// <param name="xName">X 名</param>
		/// <param name="yName">Y 名</param>
		/// <returns>交点</returns>
		public Point GetPoint(string xName, string yName)
		{
			Item itemx = GetItemX(xName);
			Item itemy = GetItemY(yName);

			if ((itemx != null) && (itemy != null))
			{
				Point crpoint = new Point();
				Point endy = itemy.Point + itemy.Vector;
				Point endx = itemx.Point + itemx.Vector;

				// Both lines are extended from start point by vector. If they do not cross (for
				// example, parallel lines), Point.Empty is returned, the same as for an unknown
				// name.
				if (Line.GetCrossPointXY(itemx.Point, endx, itemy.Point, endy, ref crpoint))
				{
					GC.KeepAlive(this);
					return crpoint;
				}
				else
				{
					return Point.Empty;
				}
			}
			else
			{
				return Point.Empty;
			}
		}

		///<summary>
		///値に従って X Y 軸線ベクトルを並び替える
		///</summary>
		public void Sort()
		{
			// The X list is sorted by start X and the Y list by start Y. Index-based access
			// through get_ItemX and ItemY follows this order only after Sort is called.
			xItems.Sort(new ItemComparer(false));
			yItems.Sort(new ItemComparer(true));
			GC.KeepAlive(this);
		}

		///<summary>
		///点に一番近い建築基準線 X 項目を得る
		///</summary>
		///<param name="point">点</param>
		///<param name="nearName">一番近い名称</param>
		///<param name="nearLen">一番近い基準線までの距離</param>
		///<param name="nearVec">一番近い基準線へのベクトル</param>
		///<returns>true: 建築基準線が在る</returns>
		private bool GetNearX(Point point, ref string nearName, ref Double nearLen, ref Point nearVec)
		{
			bool result = false;
			Point start = new Point();
			Double length;
			Point prpoint = new Point();
			Point close = new Point();
			Point vec = new Point();

			foreach (Item item in xItems)
			{
				start = item.Point;
				close = item.Vector;
				Point end = start + close;
				prpoint = Line.ProjectXY(start, end, point);
				// The vector runs from the foot of the perpendicular to the point. Its sign gives
				// the side of the line that the position texts report.
				vec = point - prpoint;
				length = vec.LengthXY();

				// Strict less-than means that when two lines are equally near, the first one in
				// list order wins.
				if ((!result) || (length < nearLen))
				{
					nearName = item.Name;
					nearLen = length;
					nearVec = vec;
					result = true;
				}
			}

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 点に一番近い建築基準線 Y 項目を得る
		/// </summary>
		/// <param name="point">点</param>
		/// <param name="nearName">一番近い名称</param>
		/// <param name="nearLen">一番近い基準線までの距離</param>
		/// <param name="nearVec">一番近い基準線へのベクトル</param>
		/// <returns>true: 建築基準線が在る</returns>
		private bool GetNearY(Point point, ref string nearName, ref Double nearLen, ref Point nearVec)
		{
			bool result = false;
			Point start = new Point();
			Double length;
			Point prpoint = new Point();
			Point close = new Point();
			Point vec = new Point();

			foreach (Item item in yItems)
			{
				start = item.Point;
				close = item.Vector;
				Point end = start + close;
				prpoint = Line.ProjectXY(start, end, point);
				vec = point - prpoint;
				length = vec.LengthXY();

				// Strict less-than means that when two lines are equally near, the first Y line in
				// list order wins.
				if ((!result) || (length < nearLen))
				{
					nearName = item.Name;
					nearLen = length;
					nearVec = vec;
					result = true;
				}
			}

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 点に一番近い建築基準線 X 項目までの距離を得る
		/// </summary>
		/// <param name="point">点</param>
		/// <param name="nearLen">長さ</param>
		/// <returns>true: 建築基準線が在る</returns>
		private bool GetNearLenX(Point point, ref Double nearLen)
		{
			string nearName = null;
			Point nearVec = new Point();
			return GetNearX(point, ref nearName, ref nearLen, ref nearVec);
		}

		/// <summary>
		/// 点に一番近い建築基準線 Y 項目までの距離を得る
		/// </summary>
		/// <param name="point">点</param>
		/// <param name="nearLen">長さ</param>
		/// <returns>true: 建築基準線が在る</returns>
		private bool GetNearLenY(Point point, ref Double nearLen)
		{
			string nearName = null;
			Point nearVec = new Point();
			return GetNearY(point, ref nearName, ref nearLen, ref nearVec);
		}
	}
}
