/*
 * Selects entities that implement ISharedViewport by whether any of their shared viewport names is
 * in the given set, or, in exclude mode, whether none is.
 */
using System;

using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;

namespace ValleLia.Entities
{
	// 共有ビューポートによる要素検索
	// Search elements by shared viewport
	public class FindEntitiesBySharedViewport : FindEntities	
	{
		private StringCollection ViewportNames;
		private bool             Contains;
		/// <summary>
		/// Result returned for entities that do not implement ISharedViewport; it is false unless
		/// set.
		/// </summary>
		private bool             UnsupportedResult;

		public FindEntitiesBySharedViewport( StringCollection viewportNames, bool contains, bool unsupportedResult )
		{
			this.ViewportNames = viewportNames;
			this.Contains      = contains;
			this.UnsupportedResult = unsupportedResult;
		}
		public FindEntitiesBySharedViewport( StringCollection viewportNames, bool contains ) : this(viewportNames, contains, false)
		{
		}

		// エンティティフィルター
		public override bool IsEnable( DbEntity entity )
		{
			// A null name set rejects every entity, including those that would otherwise get
			// UnsupportedResult.
			if ( ViewportNames == null ) return false;
			ISharedViewport sharedViewport = entity as ISharedViewport;
			if ( sharedViewport != null ) {
				bool mached = false;
				string[] viewportNames = sharedViewport.SharedViewportNames;
				if ( Contains ) {
					int i;
					mached = false;
					for( i=0; i<viewportNames.Length; ++i ) {
						if ( ViewportNames.Contains(viewportNames[i]) ) {
							mached = true; break;
						}
					}
				} else {
					int i;
					// Exclude mode starts true, so an entity with an empty shared name array
					// matches; in include mode such an entity never does.
					mached = true;
					for( i=0; i<viewportNames.Length; ++i ) {
						if ( ViewportNames.Contains(viewportNames[i]) ) {
							mached = false; break;
						}
					}
				}
				return mached;
			}
			return UnsupportedResult;
		}
	}
}
