/*
 * Search filter that accepts an entity only when it is a FacilityEntity or a subclass of one.
 */
using System;

#region Using Directives

using ValleLia.Databases;
#endregion Using Directives

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 機器類線図エンティティ検索用クラス
	/// </summary>
	public class FindEntitiesByFacilityEntity :
		FindEntities
	{
		#region コンストラクタ
		/// <summary>
		/// 機器類線図エンティティ検索用
		/// </summary>
		public FindEntitiesByFacilityEntity()
		{
		}
		#endregion

		#region 公開メソッド
		#region IsEnable
		/// <summary>
		/// 機器類線図エンティティかどうか返す
		/// </summary>
		/// <param name="entity">検索するエンティティ</param>
		/// <returns>機器類線図エンティティ</returns>
		public override Boolean IsEnable( DbEntity entity )
		{
			// A null entity yields false, because the as cast gives null.
			return ( entity as FacilityEntity != null );
		}
		#endregion
		#endregion
	}
}
