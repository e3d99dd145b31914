/*
 * Keeps only entities that implement ISleeve; nothing else about the entity is checked.
 */
using ValleLia.Databases;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Entities
{
	// 被覆層のエンティティ検索
	public class FindEntitiesBySleeve : FindEntities	
	{
		public FindEntitiesBySleeve()
		{
		}

		// エンティティフィルター
		public override bool IsEnable( DbEntity entity )
		{
			return (entity as ISleeve) != null;
		}
	}
}
