using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using Line = ValleLia.Math.Line;

namespace ValleLia.Entities.Architecture
{
	public partial class ACeiling
	{
		/// <summary>The ceiling as one solid without openings (lower face Thickness below the upper one).</summary>
		public PolyfaceSolid GetPolyfaceSolid()
		{
			return this.GetSlabPolyfaceSolid(this.polyface, this.NormalOfUpper, this.Thickness);
		}

		/// <summary>The ceiling's solids for drawing, clipped by the viewport and cut by its openings with setOpening.</summary>
		public PrimitiveList GetPolyfaceSolids(IDrawingSurface drawingSurface, bool setOpening, bool clipCheck, ref bool clipped, List<Line> envelopeLines)
		{
			return this.GetSlabPolyfaceSolids(drawingSurface, this.GetPolyfaceSolid(), this.polyface, this.openingList, setOpening, clipCheck, ref clipped, envelopeLines);
		}

		/// <summary>
		/// Moves BasePoint to the centre of the outline's range on the upper face. With a sloped upper
		/// face the lower face stays put: moving BasePoint along Normal by d changes the thickness by d.
		/// </summary>
		public void SetBasePointToCenter()
		{
			double moved = this.MoveSlabBasePointToCenter(this.polyface, this.openingList, this.NormalOfUpper);
			if (this.Type == CeilingType.StrangeThickness)
				this.thickness += moved;
		}
	}
}
