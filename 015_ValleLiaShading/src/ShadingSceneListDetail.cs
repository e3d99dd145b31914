/*
 * Describes the ordered, visibility-flagged ListDetail entries for a thumbnail order and a list
 * order. The constructor builds a fixed table from each ListDetail key to its display name.
 * LoadDetailItems fills DisplayName from that table and drops any loaded item whose key is not in
 * it. Settings are stored under key+"ThumbnailOrder." and key+"ListOrder." as a Count entry plus
 * indexed sub-prefixes; AcquireParameters reads them and UpdateParameters writes them. Equals
 * compares the table and both lists item by item in order, and Copy and Clone deep-copy the items.
 */
using System;
using System.Collections.Generic;

using ValleLia.Tools;

namespace ValleLia.Shading {
	/// <summary>
	/// Equality and hash both use the enum value; the hash is its underlying integer.
	/// </summary>
	public class ListDetailComparer : IEqualityComparer<ListDetail> {
		public virtual bool Equals(
				ListDetail x,
				ListDetail y) {
			return x == y;
		}

		public virtual int GetHashCode(
				ListDetail obj) {
			return (int)obj;
		}
	}

	public class ShadingSceneListDetailItem {
		public ListDetail Key;
		public string DisplayName;
		public bool Visible;

		/// <summary>
		/// A null and an empty DisplayName count as equal: null versus "" matches, while "" versus
		/// any non-empty name does not.
		/// </summary>
		public static bool
		Equals(ShadingSceneListDetailItem itemA,
				ShadingSceneListDetailItem
				itemB) {
			if (itemA == null) {
				return
						(itemB == null);
			}
			if (itemB == null) {
				return
						false;
			}
			if (itemA.Key !=
					itemB.Key) {
				return
						false;
			}
			if (string
					.IsNullOrEmpty(
					itemA.DisplayName)) {
				if (!string
						.IsNullOrEmpty(
						itemB
						.DisplayName
						)) {
					return
							false;
				}
			}
			else {
				if (string
						.IsNullOrEmpty(
						itemB
						.DisplayName
						)) {
					return
							false;
				}
				if (itemA
						.DisplayName !=
						itemB
						.DisplayName
						) {
					return
							false;
				}
			}
			if (itemA.Visible !=
					itemB.Visible) {
				return
						false;
			}
			return
					true;
		}

		/// <summary>
		/// All three fields are value types or strings, so the copy shares no mutable state with
		/// the source.
		/// </summary>
		public void
		Copy(ShadingSceneListDetailItem
				source) {
			Key = source.Key;
			DisplayName =
					source.DisplayName
							;
			Visible =
					source.Visible;
		}

		public
		ShadingSceneListDetailItem
				Clone() {
			ShadingSceneListDetailItem
					clone =
					new
							ShadingSceneListDetailItem
							();
			clone.Copy(this);
			return
					clone;
		}

		public bool
		Load(string key,
				SettingsProvider
						settings,
				Dictionary<ListDetail,
						string> dict)
		{
			// A missing Key falls back to ListDetail.Void, and a missing Visible falls back to
			// true.
			Key =
					settings
							.GetEnum<ListDetail>(
							key +
							"Key",
							ListDetail
									.Void);
			Visible =
					settings
							.GetBoolean(
							key +
							"Visible",
							true);
			// DisplayName always comes from the table, never from settings, which is why Save
			// writes only Key and Visible. Key and Visible are assigned even when this returns
			// false.
			if (dict
					.ContainsKey(
					Key)) {
				DisplayName =
						dict[Key];
				return
						true;
			}

			return
					false;
		}

		public void
		Save(string key,
				SettingsProvider
						settings)
		{
			var
					key2 =
					Key;
			settings
					.SetValue(key +
					"Key",
					key2);
			var
					key1 =
					Visible;
			settings
					.set_Boolean(key +
					"Visible",
					key1);
		}
	}

	/// <summary>
	/// ListingParameters に該当するクラス
	/// </summary>
	public class ShadingSceneListDetail {
		/// <summary>
		/// The display-name table; the constructor fills each instance with the same eleven
		/// entries.
		/// </summary>
		private
		Dictionary<ListDetail,
				string> dict;
		private
		List<ShadingSceneListDetailItem>
				thumbnailOrder;
		private
		List<ShadingSceneListDetailItem>
				listOrder;

		public
		ShadingSceneListDetail() {
			// The table is keyed through ListDetailComparer.
			dict =
					new
							Dictionary<
							ListDetail,
							string>
							(new
									ListDetailComparer
									());
			dict
					.Add(ListDetail
							.Thumbnail,
							"サムネイル");
			dict
					.Add(ListDetail
							.SceneName,
							"シーン名");
			dict
					.Add(ListDetail
							.Explanation,
							"説明");
			dict
					.Add(ListDetail
							.StatusBCFStatus,
							"ステータス/タイプ"
							);
			dict
					.Add(ListDetail
							.Status,
							"ステータス");
			dict
					.Add(ListDetail
							.BCFStatus,
							"タイプ");
			dict
					.Add(ListDetail
							.DateTime,
							"日時");
			dict
					.Add(ListDetail
							.Author,
							"作成者");
			dict
					.Add(ListDetail
							.Comment1,
							"コメント1");
			dict
					.Add(ListDetail
							.Comment2,
							"コメント2");
			dict
					.Add(ListDetail
							.Comment3,
							"コメント3");
			//	thumbnailOrder
			thumbnailOrder =
					new
							List<
							ShadingSceneListDetailItem>
							();
			//	listOrder
			listOrder =
					new
							List<
							ShadingSceneListDetailItem>
							();
		}

		/// <summary>
		/// Returns the live list, so a caller that edits it changes this object's state directly.
		/// </summary>
		public
		List<ShadingSceneListDetailItem>
				ThumbnailOrder {
			get {
				return
						thumbnailOrder;
			}
		}

		public
		List<ShadingSceneListDetailItem>
				ListOrder {
			get {
				return
						listOrder;
			}
		}

		public static bool
		Equals(ShadingSceneListDetail
				objA,
				ShadingSceneListDetail
				objB)
		{
			if (objA == null) {
				return
						(objB == null);
			}

			if (objB == null) {
				return
						false;
			}

			if (!EqualsDict(
					objA.dict,
					objB.dict)) {
				return
						false;
			}

			if (!EqualOrder(
					objA
							.thumbnailOrder,
					objB
							.thumbnailOrder
					)) {
				return
						false;
			}

			if (!EqualOrder(
					objA.listOrder,
					objB.listOrder
			)) {
				return
						false;
			}

			return
					true;
		}

		public bool
		Equals(ShadingSceneListDetail
				source) {
			return Equals(this,
					source);
		}

		/// <summary>
		/// The table is replaced by a dictionary built from the source's entries. Each item is
		/// copied into a new instance, so editing the copy's items leaves the source untouched.
		/// </summary>
		public void
		Copy(ShadingSceneListDetail
				source) {
			dict.Clear();
			dict =
					new
							Dictionary<ListDetail,
									string
							>(source.dict);
			thumbnailOrder.Clear();
			foreach
			(var
					item in
					source
							.thumbnailOrder)
			{
				var
						item2 =
						new
								ShadingSceneListDetailItem
						();
				item2.Copy(item);
				thumbnailOrder.Add(
						item2);
			}

			listOrder.Clear();
			foreach
			(var
					item in
					source.listOrder
			) {
				var
						item2 =
						new
								ShadingSceneListDetailItem
						();
				item2.Copy(item);
				listOrder.Add(
						item2);
			}
		}

		public
		ShadingSceneListDetail
				Clone() {
			ShadingSceneListDetail
					clone =
					new
							ShadingSceneListDetail
							();
			clone.Copy(this);
			return
					clone;
		}

		public void
		AcquireParameters(
				string key,
				SettingsProvider
						settings)
		{
			// With key "S.", the entries are read as "S.ThumbnailOrder.Count",
			// "S.ThumbnailOrder.0.Key" and so on.
			LoadDetailItems(
					key +
					"ThumbnailOrder.",
					settings,
					thumbnailOrder);
			LoadDetailItems(
					key +
					"ListOrder.",
					settings,
					listOrder);
		}

		public void
		UpdateParameters(
				string key,
				SettingsProvider
						settings)
		{
			SaveDetailItems(
					key +
					"ThumbnailOrder.",
					settings,
					thumbnailOrder);
			SaveDetailItems(
					key +
					"ListOrder.",
					settings,
					listOrder);
		}

		private static bool
		EqualsDict(
				Dictionary<ListDetail,
						string> dictA,
				Dictionary<ListDetail,
						string> dictB)
		{
			if (dictA == null) {
				return
						(dictB == null);
			}

			if (dictB == null) {
				return
						false;
			}

			// The count check plus the check that every key of B is in A with the same value
			// ensures both tables hold the same key set.
			if (dictA.Count !=
					dictB.Count) {
				return
						false;
			}

			foreach
			(var key in
					dictB.Keys) {
				if (!dictA
						.ContainsKey(key)) {
					return
							false;
				}

				if (dictA[key] !=
						dictB[key]) {
					return
							false;
				}
			}

			return
					true;
		}

		private static bool
		EqualOrder(
				List<ShadingSceneListDetailItem>
						orderA,
				List<ShadingSceneListDetailItem>
						orderB)
		{
			if (orderA == null) {
				return
						(orderB == null);
			}

			if (orderB == null) {
				return
						false;
			}

			if (orderA.Count !=
					orderB.Count) {
				return
						false;
			}

			var
					i =
					0;
			var
					j =
					orderA.Count;
			while (i < j) {
				if (!ShadingSceneListDetailItem
						.Equals(orderA[i],
								orderB[i]
						)) {
					return
							false;
				}

				++i;
			}

			return
					true;
		}

		private void
		LoadDetailItems(
				string key,
				SettingsProvider
						settings,
				List<ShadingSceneListDetailItem
				> items) {
			// Clearing first makes loading replace the list rather than append to it; a missing
			// Count of 0 leaves the list empty.
			items.Clear();
			var
					cnt =
					settings
							.GetInt32(
							key +
							"Count",
							0);
			for (var i = 0;
					i <
					cnt;
					++i) {
				var
						item =
						new
								ShadingSceneListDetailItem()
								;
				// Rejected items are skipped without shifting indices, so the list can be shorter
				// than Count. For example, Count 3 with item 1's key absent from the table yields
				// items 0 and 2.
				if (item.Load(
						key +
						i +
						".",
						settings,
						dict)
				) {
					items.Add(
							item);
				}
			}
		}

		private void
		SaveDetailItems(
				string key,
				SettingsProvider
						settings,
				IEnumerable<
				ShadingSceneListDetailItem> items) {
			var
					i =
					0;
			foreach
			(var
					item in
					items
					) {
				// Indices are written from 0 upward, with Count written last. Higher indices left
				// from an earlier, longer save are not removed here, but loading ignores them
				// because it reads only up to Count.
				item.Save(key +
						i + ".",
						settings);
				++i;
			}

			settings
					.set_Int32(key +
					"Count",
					i);
		}
	}
}
