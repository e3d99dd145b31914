/*
 * Keeps entities whose effective pen color number equals ColorNo.
 */
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;

namespace ValleLia.Entities
{
	// ペン色による要素検索
	// Search elements by pen color
	public class FindEntitiesByPenColor : FindEntities	
	{
		public short ColorNo;
		public Layers Layers;

		public FindEntitiesByPenColor( short colorNo, Layers layers )
		{
			this.ColorNo = colorNo;
			this.Layers = layers;
		}

		// エンティティフィルター
		public override bool IsEnable( DbEntity entity )
		{
			Entity entity2 = entity as Entity;
			if ( entity2 != null ) {
				string textData = null;
				// Entities without a PenColor parameter never match, even when ColorNo is 0.
				if ( entity2.GetParameter("PenColor", ref textData) ) {
					short entityColorNo = StringConvert.ToInt16(textData);
					// A parsed value of 0 is replaced by the layer's pen color; with no Layers or
					// no matching layer it stays 0 and matches only ColorNo 0.
					if ( entityColorNo == 0 ) {
						if ( this.Layers != null ) {
							Layer layer = this.Layers.FindLayer(entity2.LayerID);
							if ( layer != null ) {
								entityColorNo = layer.PenColor;
							}
						}
					}
					if ( entityColorNo == this.ColorNo ) {
						return true;
					}
				}
			}
			return false;
		}
	}
}
