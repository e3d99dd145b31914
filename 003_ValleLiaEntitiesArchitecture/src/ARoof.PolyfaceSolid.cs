using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Circle = ValleLia.Math.Circle;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Architecture
{
	public partial class ARoof
	{
		/// <summary>
		/// The roof as one solid without openings: the outline lies in the upper face (through
		/// BasePoint, facing NormalOfUpper) and the lower face is Thickness below it along Normal.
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
			solid.PlaneOfLower = new Plane(this.BasePoint - this.Normal * this.Thickness, this.Normal);
			GC.KeepAlive(this);
			return solid;
		}

		/// <summary>
		/// The roof's solids for drawing: clipped by the viewport and, with setOpening, cut by its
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

		/// <summary>
		/// Moves BasePoint to the centre of the outline's range, projected along Normal onto the
		/// upper face, keeping every vertex and opening where it is in the model.
		/// </summary>
		public void SetBasePointToCenter()
		{
			this.Backup();
			// Openings without points are dropped; the others are kept in model coordinates
			// across the move and written back relative to the new base point.
			for (int i = 0; i < this.openingList.Count(); i++)
			{
				if (this.openingList.GetOpeningPoints2D(i) == null)
				{
					this.openingList.RemoveAt(i);
					i--;
				}
			}
			Plane plane = new Plane(this.BasePoint, this.NormalOfUpper);
			List<PointArray> openings = new List<PointArray>();
			for (int i = 0; i < this.openingList.Count(); i++)
				openings.Add(this.GetOpeningPoints(i));

			PointArray points = this.polyface.GetPoints();
			Rectangle range = this.polyface.GetRange();
			this.BasePoint = plane.Project(range.Center, this.Normal);
			this.polyface.SetPoints(points);
			// With a sloped upper face the lower face stays put: moving BasePoint along Normal
			// by d changes the thickness by d, as a floor slab does.
			if (this.Type == RoofType.StrangeThickness)
				this.thickness += Point.Valvavan(this.Normal, this.BasePoint - plane.Point);

			for (int i = 0; i < this.openingList.Count(); i++)
			{
				if (this.openingList.IsCircle(i))
				{
					Circle circle = this.GetOpeningEditCircle(i);
					this.SetOpeningEditCircle(null, i, openings[i][0], circle.Radius);
				}
				else
				{
					this.SetOpeningPoints(i, openings[i]);
				}
			}
			GC.KeepAlive(this);
		}
	}
}
