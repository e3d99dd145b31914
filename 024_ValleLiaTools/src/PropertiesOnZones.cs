/*
 * Keeps an ordered list of per-zone property sets and passes bulk work on to each zone in list
 * order: RMC export geometry conversion, CSV row gathering and clearing. Clone builds a new
 * instance and fills it through Copy, which holds the objects returned by each zone's Clone rather
 * than the source's own zone references. GetLengthXYInRectangle walks every item of every zone and
 * adds up the XY length of each item's geometry that falls inside a rectangle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// ゾーンごとの属性文字列リスト
	/// </summary>
	public class PropertiesOnZones : IEnumerable
	{
		/// <summary>
		/// リスト
		/// </summary>
		List<PropertiesOnZone> list;

		/// <summary>
		/// 構築
		/// </summary>
		public PropertiesOnZones()
		{
			list = new List<PropertiesOnZone>();
		}

		/// <summary>
		/// 要素の件数
		/// </summary>
		public int Count
		{
			get
			{
				int result = list.Count;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 列挙子取得
		/// </summary>
		/// <returns>列挙子</returns>
		public virtual IEnumerator GetEnumerator()
		{
			IEnumerator result = list.GetEnumerator();
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 要素を追加する
		/// </summary>
		/// <param name="zone">要素</param>
		public void Add(PropertiesOnZone zone)
		{
			list.Add(zone);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 要素をコピーする
		/// </summary>
		/// <param name="source">コピー元</param>
		public void Copy(PropertiesOnZones source)
		{
			// Clearing first makes Copy replace the current contents instead of appending to them.
			list.Clear();

			foreach (PropertiesOnZone zone in source)
			{
				list.Add(zone.Clone());
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 複製する
		/// </summary>
		/// <returns>複製</returns>
		public PropertiesOnZones Clone()
		{
			PropertiesOnZones result = new PropertiesOnZones();
			result.Copy(this);
			return result;
		}

		/// <summary>
		/// RMC 出し用の座標系に変換して保存する
		/// </summary>
		/// <param name="zumenNumber">図番</param>
		/// <param name="toPaperMatrix">作図座標系 -> 製図座標系変換行列</param>
		/// <param name="scale">縮尺</param>
		/// <param name="offset">オフセット</param>
		/// <param name="viewportID">ビューポート ID</param>
		public void AddGeometryInfoForRMCExport(int zumenNumber, Matrix toPaperMatrix, double scale, Point offset, uint viewportID)
		{
			foreach (PropertiesOnZone zone in list)
			{
				zone.AddGeometryInfoForRMCExport(zumenNumber, toPaperMatrix, scale, offset, viewportID);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// RectangleF 内の線分の合計長さを求める
		/// </summary>
		/// <param name="rectF">RectangleF</param>
		/// <returns>合計長さ</returns>
		public double GetLengthXYInRectangle(System.Drawing.RectangleF rectF)
		{
			double length = 0;
			// Inflate grows the rectangle by 0.001 on each side, so a 10 by 10 rectangle becomes
			// 10.002 by 10.002 and points lying on its border still count as inside when clipped.
			rectF.Inflate(0.001f, 0.001f);
			Point ps, pe;
			System.Drawing.PointF ptfs = new System.Drawing.PointF();
			System.Drawing.PointF ptfe = new System.Drawing.PointF();
			PointArray points;

			foreach (PropertiesOnZone zone in list)
			{
				int count = zone.Count;

				for (int i = 0; i < count; i++)
				{
					PropertyDataOnZone item = zone[i];
					ps = new Point();
					pe = new Point();

					// An item needs both a start and an end point; an item missing either one adds
					// nothing to the total.
					if (item.TryGetPoint("Geometry.StartPointInModel", ref ps) &&
						item.TryGetPoint("Geometry.EndPointInModel", ref pe))
					{
						ptfe = new System.Drawing.PointF();
						ptfs = new System.Drawing.PointF();
						points = new PointArray();

						// With pass points, the start point is put in front and the end point is
						// added last, giving a polyline; each neighbouring pair is clipped on its
						// own. For example, one pass point gives three points and two segments.
						if (item.TryGetPointArray("Geometry.PassPointInModel", points))
						{
							points.Insert(0, ps);
							points.Add(pe);

							for (int j = 0, end = points.Count - 1; j < end; j++)
							{
								Point p1 = points[j + 1];
								System.Drawing.PointF tppf1 = (System.Drawing.PointF)p1;
								Point p2 = points[j];
								System.Drawing.PointF tppf0 = (System.Drawing.PointF)p2;

								// Only the length of the clipped piece is used, so which output
								// holds which end does not change the sum.
								if (Calc.GetClipLine(rectF, tppf0, tppf1, ref ptfe, ref ptfs))
								{
									Point pt1 = (Point)ptfs;
									Point pt0 = (Point)ptfe;
									Line ln = new Line(pt0, pt1);
									length += ln.LengthXY();
								}
							}
						}
						else
						{
							System.Drawing.PointF tpfe = (System.Drawing.PointF)pe;
							System.Drawing.PointF tpfs = (System.Drawing.PointF)ps;

							if (Calc.GetClipLine(rectF, tpfs, tpfe, ref ptfe, ref ptfs))
							{
								Point pt1 = (Point)ptfs;
								Point pt0 = (Point)ptfe;
								Line ln = new Line(pt0, pt1);
								length += ln.LengthXY();
							}
						}
					}
				}
			}

			GC.KeepAlive(this);
			return length;
		}

		/// <summary>
		/// クリアする
		/// </summary>
		public void Clear()
		{
			list.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// CSV 属性編集用のデータを得る
		/// </summary>
		/// <returns>CSV 属性編集用のデータ</returns>
		public List<Dictionary<string, string>> GetCSVDataForPropertyExport()
		{
			List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();

			foreach (PropertiesOnZone zone in list)
			{
				// Each zone's rows are appended in list order, so the result keeps zone order and
				// then the row order within each zone.
				List<Dictionary<string, string>> dictionaries = zone.GetCSVDataForPropertyExport();
				result.AddRange(dictionaries);
			}

			GC.KeepAlive(this);
			return result;
		}
	}
}
