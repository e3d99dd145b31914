/*
 * Pairs a point with an item number, and the list subclass collects these pairs in the order they
 * are added.
 */
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Entities
{
	public class SpotCreateAlignmentItem
	{
		public Point Point;
		public int ChainedItemNo;
	}

	[System.Reflection.DefaultMember("Item")]
	public class SpotCreateAlignmentItems : List<SpotCreateAlignmentItem>
	{
		/// <summary>
		/// Wraps the pair in a new item and appends it; items with the same number are kept side by
		/// side.
		/// </summary>
		public void AddItem( int chainedItemNo , Point point )
		{
			
			SpotCreateAlignmentItem item = new SpotCreateAlignmentItem();
			item.Point = point;
			item.ChainedItemNo = chainedItemNo;
			this.Add(item);
		}
	}
}
