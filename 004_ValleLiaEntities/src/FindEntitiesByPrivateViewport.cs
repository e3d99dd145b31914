/*
 * Selects entities by the private viewport they belong to, either inside or outside a set of
 * viewport names, and can also require the shared-viewport test of FindEntitiesBySharedViewport to
 * pass, combining both results with AND.
 */
using System;

using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;

namespace ValleLia.Entities
{
	// プライベートビューポートによる要素検索
	// Search elements by private viewport
	public class FindEntitiesByPrivateViewport : FindEntities	
	{
		private StringCollection ViewportNames;
		private bool             Contains;
		private bool             ConsiderSharedViewport;
		private bool             ContainsSharedViewport;
		/// <summary>
		/// Result of the shared test for entities that do not implement ISharedViewport; it is used
		/// only when ConsiderSharedViewport is true.
		/// </summary>
		private bool             UnsupportedSharedViewportResult;

		public FindEntitiesByPrivateViewport( StringCollection viewportNames, bool containsPrivateViewport, bool considerSharedViewport, bool containsSharedViewport, bool unsupportedSharedViewportResult )
		{
			this.ViewportNames = viewportNames;
			this.Contains      = containsPrivateViewport;
			this.ConsiderSharedViewport = considerSharedViewport;
			this.ContainsSharedViewport = containsSharedViewport;
			this.UnsupportedSharedViewportResult = unsupportedSharedViewportResult;
		}
		public FindEntitiesByPrivateViewport( StringCollection viewportNames, bool containsPrivateViewport, bool considerSharedViewport, bool containsSharedViewport ) : this(viewportNames, containsPrivateViewport, considerSharedViewport, containsSharedViewport, false)
		{
		}
		/// <summary>
		/// Uses the same flag for the private and shared tests, and rejects entities that do not
		/// support shared viewports.
		/// </summary>
		public FindEntitiesByPrivateViewport( StringCollection viewportNames, bool contains, bool considerSharedViewport ) : this(viewportNames, contains, considerSharedViewport, contains)
		{
		}
		public FindEntitiesByPrivateViewport( StringCollection viewportNames, bool contains ) : this(viewportNames, contains, false)
		{
		}

		// エンティティフィルター
		public override bool IsEnable( DbEntity entity )
		{
			if ( ViewportNames == null ) return false;
			bool mached = false;
			IPrivateViewport privateViewport = entity as IPrivateViewport;
			if ( privateViewport != null ) {
				string viewportName = privateViewport.GetViewportName();
				// Entities without IPrivateViewport, with an empty name, or with the common top
				// plane name never match in either mode, so exclude mode does not select them.
				if ( !string.IsNullOrEmpty(viewportName) && viewportName != "#####_CommonTopPlane_$$$$$" ) {
					if ( Contains ) {
						if ( ViewportNames.Contains(viewportName) ) mached = true;
					} else {
						if ( !ViewportNames.Contains(viewportName) ) mached = true;
					}
				}
			}

			if ( !ConsiderSharedViewport ) return mached;

			// A new shared filter is built on each call from the same name set.
			bool sharedMached = new FindEntitiesBySharedViewport(ViewportNames, ContainsSharedViewport, UnsupportedSharedViewportResult).IsEnable(entity);

			return (mached && sharedMached);
		}
	}
}
