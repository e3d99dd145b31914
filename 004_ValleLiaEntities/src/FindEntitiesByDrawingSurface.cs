using ValleLia.Databases;
using ValleLia.Drawing;

namespace ValleLia.Entities
{
	// 出力に使用する描画面による要素検索
	// Search elements by surface to be used for output
	public class FindEntitiesByDrawingSurface : FindEntities	
	{
		IDrawingSurface DrawingSurface;

		public FindEntitiesByDrawingSurface( IDrawingSurface drawingSurface )
		{
			this.DrawingSurface = drawingSurface;
		}

		// エンティティフィルター
		// Entity filter
		public override bool IsEnable( DbEntity entity )
		{
			IDrawingSurface drawingSurface = this.DrawingSurface;
			// Without a surface nothing matches; otherwise the entity decides whether it draws on
			// this surface.
			if (drawingSurface == null) return false;

			return entity.IsDraw( drawingSurface );
		}
	}
}
