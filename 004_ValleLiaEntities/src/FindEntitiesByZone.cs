/*
 * Keeps entities implementing IZone, optionally narrowed to one zone category name.
 */
using ValleLia.Databases;
using ValleLia.Primitives;

namespace ValleLia.Entities
{
	// ゾーン図形のエンティティ検索
	public class FindEntitiesByZone : FindEntities	
	{
		private string categoryName;

		public FindEntitiesByZone(string categoryName)
		{
			this.categoryName = categoryName;
		}

		// エンティティフィルター
		public override bool IsEnable( DbEntity entity )
		{
			IZone zone = entity as IZone;
			if (zone == null) {
				return false;
			}
			// A null or empty category matches every zone; otherwise the category names must be
			// exactly equal.
			if ( string.IsNullOrEmpty(this.categoryName) ) {
				return true;
			}
			string categoryName = this.categoryName;
			return zone.GetZoneCategoryName() == categoryName;
		}
	}
}
