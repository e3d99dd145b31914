/*
 * Collects primitives into one flat list with three boolean settings, filled by reference from
 * keyed or list collections. Clone copies each element with its own Clone and carries the three
 * flags over.
 */
using System.Reflection;
using System.Collections.Generic;

using ValleLia.Math;
using ValleLia.Drawing;


namespace ValleLia.Primitives
{
	[DefaultMember("Item")]
	public class ExportPrimitives : List<Primitive>
	{
        public bool NonePaint;
        public bool FinishedHiddenLine;
        public bool DivideSplineInPaintArea;
		
	
		public ExportPrimitives Clone()
		{
			ExportPrimitives primitives = new ExportPrimitives();
            Primitive prim;

			foreach (Primitive item in this)
			{
				prim = item.Clone();
                primitives.Add(prim);
            }
            
            // The flags are copied one by one because the new list starts with all three false.
            primitives.NonePaint = this.NonePaint;
            primitives.FinishedHiddenLine = this.FinishedHiddenLine;
            primitives.DivideSplineInPaintArea = this.DivideSplineInPaintArea;

			return primitives;
		}

		public void AddRange(Primitives primitives)
		{
			if (primitives != null)
			{
				// Adds the same objects, not copies, so later changes such as SetSymbolDraw also
				// show in the source collection; a null argument adds nothing.
				foreach (Primitive prim in primitives.Values)
				{
                    this.Add(prim);
                }
            }

		}
		public void AddRange(PrimitiveList primitives)
		{
			if (primitives != null)
			{
				foreach (Primitive prim in primitives)
				{
                    this.Add(prim);
				}

			}

		}
		public void SetSymbolDraw()
		{
			foreach (Primitive prim in this)
			{
				if (prim.Paint == PaintFlags.OnlySymbol)
				{
					prim.Paint = PaintFlags.Normal;
				}
			}

		}

	}
}
