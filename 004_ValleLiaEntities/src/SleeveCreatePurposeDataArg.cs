/*
 * Collects route items that carry purpose metadata and indexes each one by its start and end
 * points in a RangeMap, so the items belonging to a line can be looked up by two points. RouteItem
 * turns its category and keys into display names through the application's value lists and purpose
 * list. Every lookup falls back to the raw key when no display name is found.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities;

/// <summary>袖生成終了後における、Xがリに基づいてアイテムを属性用の辞書で使う引数クラス</summary>
public class SleeveCreatePurposeDataArg
{
	/// <summary>属性用の辞書で使う情報クラス</summary>
	public class RouteItem
	{
		/// <summary>外部エンティティ Id</summary>
		public int ExternalID;

		/// <summary>内部でのエンティティ Id</summary>
		public int ID;

		/// <summary>定義 Id</summary>
		public uint PurposeID;

		/// <summary>定義のカテゴリ</summary>
		public PurposeCategory PurposeCategory;

		/// <summary>定義のキー</summary>
		public string PurposeKey;

		/// <summary>ユーザーが入力した定義名</summary>
		public string UserPurposeName;

		/// <summary>Xステートの開始ポイント</summary>
		public Point NodeStartPoint;

		/// <summary>Yステートの終了ポイント</summary>
		public Point NodeEndPoint;

		/// <summary>定義カテゴリの表示名</summary>
		public string PurposeCategoryName => PurposeCategory.DisplayName;

		/// <summary>定義カテゴリのキー</summary>
		public string PurposeKind
		{
			get
			{
				// The kind key is translated by GetDisplayPurposeKind on each read, so changes to
				// the application's value list show up without rebuilding the item.
				var name = GetDisplayPurposeKind(PurposeCategory.Kind);
				GC.KeepAlive(this);
				return name;
			}
		}

		/// <summary>定義カテゴライズされたグループ名の表示名</summary>
		public string PurposeGroupName => PurposeCategory.DisplayGroupName;

		/// <summary>定義の表示名</summary>
		public string PurposeName
		{
			get
			{
				// A key unknown to the category yields the key itself instead of a display name.
				var purposeItem = PurposeCategory[PurposeKey];

				if (purposeItem == null)
				{
					GC.KeepAlive(this);
					return PurposeKey;
				}

				return purposeItem.DisplayName;
			}
		}

		/// <summary>定義カテゴリのキーで表示名を返す</summary>
		public static string GetDisplayPurposeKind(string kindKey)
		{
			const string PURPOSEKING = "PurposeKind";
			// The key is returned unchanged when the value list is missing or has no non-empty
			// name for it.
			var vl = Application.ValueLists[PURPOSEKING];
			if (vl != null)
			{
				var str = vl.get_NameOfValue(kindKey);
				if (!string.IsNullOrEmpty(str))
				{
					return str;
				}
			}

			return kindKey;
		}

		/// <summary>定義のグループ名からグループの表示名を回す</summary>
		public static string GetDisplayPurposeGroupName(string groupKey)
		{
			// A linear scan returns the display name of the first category whose group name
			// matches; later categories with the same group are never reached.
			foreach (PurposeCategory refItem in Application.PurposeList)
			{
				if (refItem.GroupName == groupKey)
				{
					return refItem.DisplayGroupName;
				}
			}

			return groupKey;
		}

		/// <summary>定義カテゴリのキーで表示名を返す</summary>
		public static string GetDisplayPurposeName(string kindKey, string purposeKey)
		{
			var pi = Application.PurposeList.GetPurposeItem(kindKey, purposeKey);
			if (pi != null)
			{
				return pi.DisplayName;
			}

			return purposeKey;
		}
	}

	/// <summary>ルートリスト</summary>
	private readonly RangeMap<RouteItem> routeItemMap;

	/// <summary>コンストラクタ</summary>
	public SleeveCreatePurposeDataArg()
	{
		routeItemMap = new RangeMap<RouteItem>();
	}

	/// <summary>アイテムを追加する</summary>
	public void AddRouteItem(RouteItem item)
	{
		// The item is stored under its start and end points; GetRouteItemList retrieves items by a
		// pair of points through the same map.
		routeItemMap.Add(item.NodeStartPoint, item.NodeEndPoint, item);
		GC.KeepAlive(this);
	}

	/// <summary>ラインに関するルートアイテムを返す</summary>
	public List<RouteItem> GetRouteItemList(Point p1, Point p2)
	{
		var list = routeItemMap.GetList(p1, p2);
		GC.KeepAlive(this);
		return list;
	}
}
