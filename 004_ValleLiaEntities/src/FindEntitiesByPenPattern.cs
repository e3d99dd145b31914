/*
 * Keeps entities whose effective pen pattern number equals PatternNo.
 */
using System;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;

namespace ValleLia.Entities
{
	// ペンスタイルによる要素検索
	// Search elements by pen style
	public class FindEntitiesByPenPattern : FindEntities	
	{
		public Int16 PatternNo;
		public Layers Layers;

		public FindEntitiesByPenPattern( short patternNo, Layers layers )
		{
			this.PatternNo = patternNo;
			this.Layers = layers;
		}

		// エンティティフィルター
		public override bool IsEnable( DbEntity entity )
		{
			Entity entity2 = entity as Entity;
			if ( entity2 != null ) {
				string textData = null;
				// Entities lacking a PenPattern parameter are rejected, whatever PatternNo is.
				if ( entity2.GetParameter("PenPattern", ref textData) ) {
					Int16 entityPatternNo = StringConvert.ToInt16(textData);
					// A parsed pattern of 0 takes the pen pattern of the entity's layer; for
					// example, pattern 0 on a layer with pattern 3 matches PatternNo 3, and if no
					// layer is found it stays 0.
					if ( entityPatternNo == 0 ) {
						if ( this.Layers != null ) {
							Layer layer = this.Layers.FindLayer(entity2.LayerID);
							if ( layer != null ) {
								entityPatternNo = layer.PenPattern;
							}
						}
					}
					if ( entityPatternNo == this.PatternNo ) {
						return true;
					}
				}
			}
			return false;
		}
	}
}
