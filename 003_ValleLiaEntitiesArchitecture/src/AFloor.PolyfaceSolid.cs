using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using Line = ValleLia.Math.Line;

namespace ValleLia.Entities.Architecture
{
	public partial class AFloor
	{
		/// <summary>The floor slab as one solid without openings (lower face ThicknessOfSlab below the upper one).</summary>
		public PolyfaceSolid GetPolyfaceSolid()
		{
			return this.GetSlabPolyfaceSolid(this.polyface, this.NormalOfUpper, this.ThicknessOfSlab);
		}

		/// <summary>The floor slab's solids for drawing, clipped by the viewport and cut by its openings with setOpening.</summary>
		public PrimitiveList GetPolyfaceSolids(IDrawingSurface drawingSurface, bool setOpening, bool clipCheck, ref bool clipped, List<Line> envelopeLines)
		{
			return this.GetSlabPolyfaceSolids(drawingSurface, this.GetPolyfaceSolid(), this.polyface, this.openingList, setOpening, clipCheck, ref clipped, envelopeLines);
		}
	}
}
