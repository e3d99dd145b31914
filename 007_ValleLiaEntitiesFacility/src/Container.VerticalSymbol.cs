using System;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	public partial class Container
	{
		/// <summary>
		/// Where a fitting's single-line symbol goes when the fitting turns a route onto the view's
		/// line of sight (a riser seen in plan, drawn as the purpose's vertical pipe circle): the
		/// symbol is moved off the circle along the fitting's other end by the circle's radius, and
		/// its length shortened by the same. offsetVector stays empty for any other fitting.
		/// </summary>
		public void GetVerticalSymbolOffsetLength(string shapeType, ContainerNode node, FacilityEntity fent, IDrawingSurface drawingSurface,
			ref double offsetLength, ref double shortenLength, ref Point offsetVector)
		{
			offsetVector = new Point();
			if (fent == null || drawingSurface == null || fent.ChainedItems == null)
			{
				GC.KeepAlive(this);
				return;
			}
			Point zVector = Point.ZVector * drawingSurface.TransformReverseMatrix;
			ChainedItem item = fent.ChainedItems.GetVerticalSymbolItem(zVector);
			if (item == null)
			{
				GC.KeepAlive(this);
				return;
			}
			double radius = fent.GetVerticalPipeSingleSize(drawingSurface) * 0.5;
			if (radius <= 0)
			{
				GC.KeepAlive(this);
				return;
			}
			offsetVector = item.Vector.UnitVector();
			offsetLength = radius;
			shortenLength = radius;
			GC.KeepAlive(this);
		}
	}
}
