/*
 * Builds a lookup from route ID to the support sleeves that pass that route, once, when the object
 * is constructed. The constructor scans the main database and every external reference database
 * for sleeves whose IsSupport is true. It asks each sleeve for the routes it passes and files the
 * sleeve under each qualifying route through AddSleeve. TryGetValue then reads the finished map.
 */
using System.Collections.Generic;

using ValleLia.Databases;

namespace ValleLia.Entities.FacilityItems
{
	/// <summary>支持管スリーブの近傍支持検索キャッシュ</summary>
	public class SupportNeighborSleeveEntitiesByRoute
	{
		/// <summary>ルートIDとスリーブのリスト</summary>
		Dictionary<uint, List<DbEntity>> sleeveEntitiesByRoute = null;

		/// <summary>コンストラクタ</summary>
		/// <param name="database">データベース</param>
		public SupportNeighborSleeveEntitiesByRoute(Database database)
		{
			this.sleeveEntitiesByRoute = new Dictionary<uint, List<DbEntity>>();

			CreateSleeveEntitiesByRoute(database);
		}

		/// <summary>スリーブ追加</summary>
		/// <remarks>ルートに関連付けを行っているスリーブを設定する</remarks>
		/// <param name="routeID">ルートID</param>
		/// <param name="sleeveEntity">ルートに関連付けを行っているスリーブ</param>
		public void AddSleeve(uint routeID, DbEntity sleeveEntity)
		{
			List<DbEntity> sleeveEntityList = null;
			// A route's list is created on first use, so one sleeve that passes several routes
			// appears in each of their lists.
			if (!this.sleeveEntitiesByRoute.TryGetValue(routeID, out sleeveEntityList))
			{
				sleeveEntityList = new List<DbEntity>();
				this.sleeveEntitiesByRoute[routeID] = sleeveEntityList;
			}

			sleeveEntityList.Add(sleeveEntity);
		}

		/// <summary>検索できたか</summary>
		/// <param name="routeID">ルートID</param>
		/// <param name="sleeveEntityList">ルートに関連付けを行っているスリーブのリスト</param>
		/// <returns>検索できた場合は TRUE、できなかった場合は FALSE</returns>
		public bool TryGetValue(uint routeID, ref List<DbEntity> sleeveEntityList)
		{
			// The parameter is filled by an out call, so a miss sets it to null. On a hit the
			// caller gets the cached list itself, and changes to it change the cache.
			return this.sleeveEntitiesByRoute.TryGetValue(routeID, out sleeveEntityList);
		}

		/// <summary>エンティティ検索コールバック</summary>
		/// <param name="entity">対象エンティティ</param>
		/// <returns>TRUE：支持管スリーブである／FALSE：支持管スリーブではない</returns>
		private bool FindEntitiesCallback(DbEntity entity)
		{
			ISleeve sleeveEn = entity as ISleeve;
			if (sleeveEn == null)
			{
				return false;
			}
			if (sleeveEn.IsSupport == false)
			{
				return false;
			}

			return true;
		}

		/// <summary>支持管スリーブをルートIDでソートする</summary>
		/// <param name="database">データベース</param>
		private void CreateSleeveEntitiesByRoute(Database database)
		{
			FindEntitiesCallback findEntitiesCallback = new FindEntitiesCallback(FindEntitiesCallback);

			DbEntitiesDictionary db_es = new DbEntitiesDictionary();
			// The main database is stored under key 0 and each external database under its setting
			// ID.
			db_es.Add(0, database.FindEntities(findEntitiesCallback));
			foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
			{
				var externalID = item.SettingItem.ID;
				db_es.Add(externalID, item.Database.FindEntities(findEntitiesCallback));
			}

			// ルートIDでソートして検索を行う
			foreach (DbEntities ens in db_es.Values)
			{
				foreach (DbEntity en in ens)
				{
					var sleeveEn = (ISleeve)en;
					var route_es = sleeveEn.GetPassedRouteEntities();

					// Only the route group under key 0 is used, and within it only routes whose
					// ExternalID is 0, so sleeves found in external databases can still be filed
					// under those routes.
					if (!route_es.Contains(0))
					{
						continue;
					}

					foreach (DbEntity routeEn in route_es[0])
					{
						if (routeEn.ExternalID != 0)
						{
							continue;
						}

						this.AddSleeve(routeEn.ID, en);
					}
				}
			}

			return;
		}
	}
}
