using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Circle = ValleLia.Math.Circle;

namespace ValleLia.Entities.Architecture
{
	public partial class AFloor
	{
		/// <summary>
		/// The floor slab as one solid without openings: the outline lies in the upper face (through
		/// BasePoint, facing NormalOfUpper) and the lower face is ThicknessOfSlab below it along Normal.
		/// </summary>
		public PolyfaceSolid GetPolyfaceSolid()
		{
			PolyfaceSolid solid = new PolyfaceSolid();
			solid.SetPolyface(this.polyface);
			solid.PenColor = this.PenColor;
			solid.PenWidth = this.PenWidth;
			solid.PenPattern = this.PenPattern;
			solid.HatchStyle = this.HatchStyle;
			solid.HatchPitch = this.HatchPitch;
			solid.HatchWidth = this.HatchWidth;
			solid.CGColor = this.CGColor;
			solid.Paint = this.Paint;
			solid.PlaneOfUpper = new Plane(this.BasePoint, this.NormalOfUpper);
			solid.PlaneOfLower = new Plane(this.BasePoint - this.Normal * this.ThicknessOfSlab, this.Normal);
			GC.KeepAlive(this);
			return solid;
		}

		/// <summary>
		/// The floor slab's solids for drawing: clipped by the viewport and, with setOpening, cut by its
		/// openings (a circular opening divided as finely as the surface's scale asks).
		/// </summary>
		public PrimitiveList GetPolyfaceSolids(IDrawingSurface drawingSurface, bool setOpening, bool clipCheck, ref bool clipped, List<Line> envelopeLines)
		{
			DivideSetting divset = drawingSurface == null
				? Application.ShadingSettings.DivideSetting
				: Calc.GetModelDivideSetting(drawingSurface.TransformScale);
			Point2DArrayArray openings = new Point2DArrayArray();
			for (int i = 0; i < this.openingList.Count(); i++)
			{
				Point2DArray points;
				if (this.openingList.IsCircle(i))
				{
					Circle circle = this.GetOpeningEditCircle(i);
					circle.Center = this.GetOpeningPoints(i)[0];
					points = this.polyface.CreateOpeningPoints(circle.Divide(divset));
				}
				else
				{
					points = this.openingList.GetOpeningPoints2D(i);
				}
				if (points != null)
					openings.Add(points);
			}
			return this.GetSlabPolyfaceSolids(drawingSurface, this.GetPolyfaceSolid(), openings, setOpening, clipCheck, ref clipped, envelopeLines);
		}
	}
}
