/*
 * Keeps entities whose group ID equals the one given at construction.
 */
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;

namespace ValleLia.Entities
{
	// グループによる要素検索
	// Search elements by group
	public class FindEntitiesByGroupID : FindEntities	
	{
		public uint GroupID;

		public FindEntitiesByGroupID( uint groupID )
		{
			this.GroupID = groupID;
		}

		// エンティティフィルター
		public override bool IsEnable( DbEntity entity )
		{
			// Group ID 0 matches nothing, so entities in group 0 are never selected by this
			// filter.
			if ( this.GroupID == 0 ) return false;
			Entity entity2 = entity as Entity;
			if ( entity2 != null ) {
				uint groupID = this.GroupID;
				if ( entity2.GroupID == groupID ) {
					return true;
				}
			}
			return false;
		}
	}
}
