/*
 * Keeps entities whose effective pen width number equals WidthNo.
 */
using System;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;

namespace ValleLia.Entities
{
	// ペン幅による要素検索
	// Search elements by pen width
	public class FindEntitiesByPenWidth : FindEntities	
	{
		public Int16 WidthNo;
		public Layers Layers;

		public FindEntitiesByPenWidth( Int16 widthNo, Layers layers )
		{
			this.WidthNo = widthNo;
			this.Layers = layers;
		}

		// エンティティフィルター
		public override bool IsEnable( DbEntity entity )
		{
			Entity entity2 = entity as Entity;
			if ( entity2 != null ) {
				string textData = null;
				// Without a PenWidth parameter the entity is rejected, even if WidthNo is 0.
				if ( entity2.GetParameter("PenWidth", ref textData) ) {
					Int16 entityWidthNo = StringConvert.ToInt16(textData);
					// A parsed width of 0 is taken from the entity's layer when Layers has that
					// layer; otherwise 0 is compared directly against WidthNo.
					if ( entityWidthNo == 0 ) {
						if ( this.Layers != null ) {
							Layer layer = this.Layers.FindLayer(entity2.LayerID);
							if ( layer != null ) {
								entityWidthNo = layer.PenWidth;
							}
						}
					}
					if ( entityWidthNo == this.WidthNo ) {
						return true;
					}
				}
			}
			return false;
		}
	}
}
