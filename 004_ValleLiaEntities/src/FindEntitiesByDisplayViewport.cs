/*
 * Keeps an entity only if it is an Entity exportable to the stored drawing surface and its draw
 * range intersects that surface's clip range; a null surface rejects every entity.
 */
using System.Drawing;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Primitives;

namespace ValleLia.Entities
{
	// 描画面の表示範囲による要素検索
	// Search elements by the visible range of a drawing surface
	public class FindEntitiesByDisplayViewport : FindEntities
	{
		IDrawingSurface drawingSurface;

		public FindEntitiesByDisplayViewport( IDrawingSurface drawingSurface )
		{
			this.drawingSurface = drawingSurface;
		}

		// エンティティフィルター
		// Entity filter
		public override bool IsEnable( DbEntity entity )
		{
			IDrawingSurface _drawingSurface = this.drawingSurface;
			if (_drawingSurface == null) return false;

			Entity entity2 = entity as Entity;
			if ( entity2 != null && entity2.IsEnableExport(_drawingSurface) ) {
				RectangleF drawRange = entity.GetDrawRange( drawingSurface );
				// A negative width or height marks a range with no extent, which is rejected
				// without a clip test.
				if (!(drawRange.Width < 0) && !(drawRange.Height < 0)) {
					return _drawingSurface.IntersectsClipRange(drawRange);
				}
				return false;
			}
			return false;
		}
	}
}
