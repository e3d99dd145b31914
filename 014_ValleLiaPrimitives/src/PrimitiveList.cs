/*
 * Keeps primitives in an ordered list that can be filled by reference from a keyed collection,
 * another list or an array. It can be copied element by element, and reordered so that items whose
 * ClassName is PaintArea come first.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

using ValleLia.Math;


namespace ValleLia.Primitives
{
	[Serializable()]
	[DefaultMember("Item")]
	public class PrimitiveList : List<Primitive>
	{

		public PrimitiveList Clone()
		{
			PrimitiveList primitiveList = new PrimitiveList();
            Primitive prim;

            foreach (Primitive item in this)
            {
                prim = item.Clone();
                primitiveList.Add(prim);
            }

			return primitiveList;
		}

		public void AddRange(Primitives primitives)
		{
			if (primitives != null)
			{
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

		/// <summary>
		/// A null array adds nothing; elements, including null ones, are added as they are.
		/// </summary>
		public void AddRange(Primitive[] primitives)
		{
			if (primitives != null)
			{
				for (int index = 0; index < primitives.Length; index++)
				{
					this.Add(primitives[index]);
				}

			}

		}

		/// <summary>
		/// Stable split into two temporary lists, then refill: [Line1, PaintArea1, Line2,
		/// PaintArea2] becomes [PaintArea1, PaintArea2, Line1, Line2]; the match is an exact,
		/// case-sensitive string comparison.
		/// </summary>
		public void SortPaintAreaFirst()
		{
			PrimitiveList paintAreaList = new PrimitiveList();
			PrimitiveList otherList = new PrimitiveList();

            foreach (Primitive item in this)
            {
                string className = "PaintArea";

                if (item.ClassName == className)
                {
                    paintAreaList.Add(item);
                }
                else
                {
                    otherList.Add(item);
                }
             }
           
			// Clearing only after both temporary lists hold every item means none is lost.
			this.Clear();

			foreach (Primitive item in paintAreaList)
			{
				this.Add(item);
			}

			foreach (Primitive item in otherList)
			{
				this.Add(item);
			}

			return;

		}
	}

}
