/*
 * Keeps entities whose layer ID equals the one given at construction.
 */
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;

namespace ValleLia.Entities
{
	// レイヤによる要素検索
	// Search elements by layer
	public class FindEntitiesByLayerID : FindEntities	
	{
		public uint LayerID;

		public FindEntitiesByLayerID( uint layerID )
		{
			this.LayerID = layerID;
		}

		// エンティティフィルター
		public override bool IsEnable( DbEntity entity )
		{
			// Layer ID 0 matches nothing; the layout filter, by contrast, compares 0 like any
			// other ID.
			if ( this.LayerID == 0 ) return false;
			Entity entity2 = entity as Entity;
			if ( entity2 != null ) {
				uint layerID = this.LayerID;
				if ( entity2.LayerID == layerID ) {
					return true;
				}
			}
			return false;
		}
	}
}
