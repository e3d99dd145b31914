/*
 * Keeps CommonEntity instances whose layout ID equals the one given at construction; other
 * DbEntity types never match.
 */
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;

namespace ValleLia.Entities
{
	// レイアウトによる要素検索
	// Search elements by layout
	public class FindEntitiesByLayoutID : FindEntities	
	{
		private uint layoutID;

		public FindEntitiesByLayoutID( uint layoutID )
		{
			this.layoutID = layoutID;
		}

		// エンティティフィルター
		public override bool IsEnable( DbEntity entity )
		{
			CommonEntity entity2 = entity as CommonEntity;
			if ( entity2 != null ) {
				// There is no zero guard here, so a layoutID of 0 selects entities whose LayoutID
				// is 0.
				uint layoutID = this.layoutID;
				if ( entity2.LayoutID == layoutID ) {
					return true;
				}
			}
			return false;
		}
	}
}
