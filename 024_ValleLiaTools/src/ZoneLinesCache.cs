/*
 * Remembers computed zone line lists, keyed by category name plus a start and end point, and
 * searches them linearly. Add and Find both turn a null category name into an empty string, so the
 * two match each other. Stored lists are held and returned by reference, so changes to a returned
 * list show up in the cache.
 */
using ValleLia.Math;
using System.Collections.Generic;

namespace ValleLia.Tools
{
	/// <summary>
	/// ゾーンラインのキャッシュクラス（これだけのためにリストをxmlに保存したくはないので）
	/// </summary>
	public class ZoneLinesCache
	{
		public List<Item> items;

		/// <summary>
		/// コンストラクタ
		/// void
		/// </summary>
		public ZoneLinesCache()
		{
			this.items = new List<Item>();
		}

		/// <summary>
		/// リストに要素を追加する
		/// void
		/// </summary>
		/// <param name="categoryName">カテゴリ名称</param>
		/// <param name="startPoint">始点</param>
		/// <param name="endPoint">終点</param>
		/// <param name="zoneLines">ゾーンラインのリスト</param>
		public void Add(string categoryName, Point startPoint, Point endPoint, ZoneLines zoneLines)
		{
			if(categoryName == null)
			{
				categoryName = string.Empty;
			}
			var item = new Item();
			item.CategoryName = categoryName;
			item.StartPoint = startPoint;
			item.EndPoint = endPoint;
			item.ZoneLines = zoneLines;
			// Add never replaces an existing entry; with duplicate keys, Find returns the one
			// added first.
			this.items.Add(item);
		}

		/// <summary>
		/// ゾーンラインを検索する
		/// ZoneLines
		/// </summary>
		/// <param name="categoryName">カテゴリ名称</param>
		/// <param name="startPoint">始点</param>
		/// <param name="endPoint">終点</param>
		/// <returns>ゾーンライン</returns>
		public ZoneLines Find(string categoryName, Point startPoint, Point endPoint)
		{
			if(categoryName == null)
			{
				categoryName = string.Empty;
			}
			foreach(var item in this.items)
			{
				// Points are compared with Point's == operator.
				if(item.CategoryName == categoryName && item.StartPoint == startPoint && item.EndPoint == endPoint)
				{
					return item.ZoneLines;
				}
			}

			return null;
		}

		public class Item
		{
			public string CategoryName;

			public Point StartPoint;

			public Point EndPoint;

			public ZoneLines ZoneLines;
		}
	}
}
