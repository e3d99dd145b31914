/*
 * Picks, for each distinct route information text value, the one linked entity whose route length
 * is measured when that text is attached to several entities. Add groups texts by text value, then
 * by the real-length property read from the linked facility entity, in lists sorted longest first.
 * Selection walks the groups: a prioritized key wins in the first group that contains it, and
 * every other group takes the first text of its longest length. Add and PrioritizeEntity must come
 * before the query methods, which recompute the selection on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 製作管理で複数の経路情報テキストが紐づいている配管の内、ルート全長として計測する経路情報テキストの選択を管理するクラス。
	/// </summary>
	class FabricateOnlyOneManager
	{
		/// <summary>
		/// Sorts lengths in descending order and treats values that Math.Calc.IsNearValue judges
		/// equal as one key, so near-equal lengths share one list.
		/// </summary>
		private class DoubleComparer : IComparer<double>
		{
			public int Compare(double x, double y)
			{
				if (Math.Calc.IsNearValue(x, y))
				{
					return 0;
				}
				// Compare(5, 3) gives y - x = -2 and returns -1, so 5 sorts before 3.
				return y - x > 0 ? 1 : -1;
			}
		}

		/// <summary>
		/// Built once in the constructor from the IDs that PropertyInfos reports as the same item
		/// as the real length.
		/// </summary>
		private HashSet<string> samePropertyIDs; // 計測に使ってよい実寸の長さのプロパティ項目ID
		/// <summary>
		/// { 経路情報テキストのInformation値 : { 長さ（降順） : 経路情報テキストの配列 } }
		/// </summary>
		private Dictionary<string, SortedList<double, RouteInfomationTextList>> dict;
		/// <summary>
		/// Null means no preference, so every group falls back to its longest length.
		/// </summary>
		private EntityKey? prioritizeKey;

		public FabricateOnlyOneManager()
		{
			string itemKey = "Route.LengthRealLines"; // プロパティ項目ID「長さ（実寸）」
			var sameIDs = Application.PropertyInfos.GetSameIDs(itemKey);
			samePropertyIDs = new HashSet<string>(sameIDs.OfType<string>());
			dict = new Dictionary<string, SortedList<double, RouteInfomationTextList>>();
		}

		/// <summary>
		/// 経路情報テキストを管理リストに追加する。管理リストは経路情報テキストのInformation値の値ごと、長さごとに保持する。
		/// </summary>
		/// <param name="routeText"></param>
		/// <param name="entity"></param>
		public void Add(RouteInfomationText routeText, DbEntity entity)
		{
			// A text with no entity joins no group and can never be selected.
			if (entity == null)
			{
				return;
			}
			// 経路情報テキストのInformation値
			string info = routeText.String;
			// Null and empty values share the "" group.
			if (string.IsNullOrEmpty(info))
			{
				info = "";
			}
			if (!dict.ContainsKey(info))
			{
				dict[info] = new SortedList<double, RouteInfomationTextList>(new DoubleComparer());
			}

			// 実寸値で長さを決定する
			double length;
			if (entity is FacilityEntity)
			{
				length = GetLength(entity as FacilityEntity);
			}
			else
			{
				// A non-facility entity counts as length 0 and sorts after every positive length.
				length = 0;
			}
			// 複数の経路情報テキストが紐づく場合、どれが実寸の長さと紐づくかは分からないので、全て配列に含めておく
			if (!dict[info].ContainsKey(length))
			{
				dict[info].Add(length, new RouteInfomationTextList());
			}
			// Keys are matched through the comparer, so a length near an existing key joins that
			// list instead of opening a new one.
			dict[info][length].Add(routeText);
		}

		/// <summary>
		/// OnlyOne制御を、引数で指定するエンティティを対象にして行うようにする。
		/// <para>
		/// （指定しない場合は長さが最も長い経路情報テキストの紐づき先）
		/// </para>
		/// </summary>
		/// <param name="key">製作管理で優先させるエンティティのキーIDインスタンス</param>
		public void PrioritizeEntity(EntityKey key)
		{
			prioritizeKey = key;
		}
		/// <summary>
		/// 紐づくエンティティが複数ある場合の、linkingEntityIDだけを配置するための結果を返す。
		/// </summary>
		/// <returns>
		/// 該当なしの場合はnullを返す。
		/// 複数のエンティティに経路情報テキストが紐づいている場合は、そのうちのどれか１つを配置するためのlinkingEntityIDを返す。
		/// </returns>
		public EntityKey? GetOnlyOneLinkingEntityID()
		{
			EntityKeys result = GetOnlyOneLinkingEntityIDs();
			// Takes the first key in group enumeration order; null only when no group produced a
			// key.
			if (result.Count > 0)
			{
				return result[0];
			}
			return null;
		}

		/// <summary>
		/// 指定したエンティティが、linkingEntityIDを一意に配置残すと決まっていれば True
		/// </summary>
		public bool IsOnlyOneLinkingEntity(EntityKey key)
		{
			// Recomputes the whole selection on each call.
			return GetOnlyOneLinkingEntityIDs().Contains(key);
		}

		/// <summary>
		/// 管理しているリストの中に、同じInformation値の経路情報テキストが複数含まれていれば True
		/// </summary>
		/// <returns></returns>
		public bool ExistsSameContentsRText()
		{
			foreach (var item in dict.Values)
			{
				// Two length lists in one group already mean two texts with that value.
				if (item.Count >= 2)
				{
					return true; // 同じInformation値で長さが異なるものが２つ以上ある
				}
				foreach (var item2 in item.Values)
				{
					if (item2.Count >= 2)
					{
						return true; // 同じInformation値、同じ長さのものが２つ以上ある
					}
				}
			}
			return false;
		}

		private string GetAvailableLengthPropertyID(FacilityEntity fentity)
		{
			foreach (string propertyID in fentity.GetPropertyIDs())
			{
				// A property in state None is skipped even if its ID is in the set.
				if (fentity.GetPropertyState(propertyID) == DbEntity.PropertyState.None)
				{
					continue;
				}
				if (samePropertyIDs.Contains(propertyID))
				{
					return propertyID;
				}
			}
			return null;
		}

		private double GetLength(FacilityEntity fentity)
		{
			// 実寸の長さのプロパティ項目を確認する
			string propertyID = GetAvailableLengthPropertyID(fentity);
			if (!string.IsNullOrEmpty(propertyID))
			{
				// プロパティが登録済み場合のみ
				string text = fentity.GetPropertyText(propertyID, "g3");
				double result;
				if (double.TryParse(text, out result))
				{
					return result;
				}
			}
			return 0;
		}

		private EntityKeys GetOnlyOneLinkingEntityIDs()
		{
			/*
			 * 同じInformation値のリストのうち、
			 * 　①製作管理で優先されたエンティティキーを含んでいれば、そのキーを返す。（優先キーは一度だけ使う）
			 * 　②含まない場合は、長さが最も長い経路情報テキストの紐づき先のキーを返す。
			 */
			EntityKeys result = new EntityKeys();
			// The local copy lets only the first group containing the prioritized key use it,
			// while the field keeps it, so repeated calls return the same result.
			var usingLinkingEntityKey = prioritizeKey;
			foreach (var oneInfo in dict.Values) // Information値ごと
			{
				// 優先キーで①を検証する
				bool isAlreadyAdded = false;
				if (usingLinkingEntityKey != null)
				{
					foreach (var oneLength in oneInfo.Values) // 長さごと
					{
						if (oneLength.ContainsLinkingEntity(usingLinkingEntityKey.Value))
						{
							result.Add(usingLinkingEntityKey.Value);
							usingLinkingEntityKey = null;

							isAlreadyAdded = true;
							break;
						}
					}
					if (isAlreadyAdded)
					{
						continue;
					}
				}
				// ②先頭（最も長い）の経路情報テキストのキーを追加する
				foreach (var oneLength in oneInfo.Values)
				{
					// Only the first, longest list is read because the break exits after it; a
					// group whose longest list is empty adds no key.
					if (oneLength.Count > 0)
					{
						RouteInfomationText routeText = oneLength[0];
						// Built from ExternalLinkID and LinkID, the same pair
						// ContainsLinkingEntity matches on.
						EntityKey key = new EntityKey(routeText.ExternalLinkID, routeText.LinkID);
						result.Add(key);
					}
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// 経路情報テキストのListデータ
		/// </summary>
		private class RouteInfomationTextList : List<RouteInfomationText>
		{
			public bool ContainsLinkingEntity(EntityKey key)
			{
				foreach (var oneText in this)
				{
					var eKey = new EntityKey(oneText.ExternalLinkID, oneText.LinkID);
					if (eKey == key)
					{
						return true;
					}
				}
				return false;
			}
		}
	}
}
