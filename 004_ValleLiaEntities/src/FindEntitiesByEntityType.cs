/*
 * Keeps entities whose EntityType string equals the one given at construction, using ordinal
 * string equality.
 */
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;

namespace ValleLia.Entities
{
	// 形状種別による要素検索
	// Search elements by entity type
	public class FindEntitiesByEntityType : FindEntities	
	{
		public string EntityType;

		public FindEntitiesByEntityType( string entityType )
		{
			this.EntityType = entityType;
		}

		// エンティティフィルター
		public override bool IsEnable( DbEntity entity )
		{
			// A null or empty target type matches nothing, not even an entity whose own type is
			// empty.
			if ( string.IsNullOrEmpty(EntityType) ) return false;
			Entity entity2 = entity as Entity;
			if ( entity2 != null ) {
				string entityType = this.EntityType;
				if ( entity2.EntityType == entityType ) {
					return true;
				}
			}
			return false;
		}
	}
}
