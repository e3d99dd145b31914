namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// Chained item numbers a route information text looks up on a fitting (FacilityEntity's
	/// this[short]): the route ends as 012's ChainedItemType numbers them, and the virtual item.
	/// Virtual = 0 is an assumption (nothing in the tree numbers it); where a fitting has no such
	/// item the text keeps the fitting's base point.
	/// </summary>
	public enum CxChainedItemType : short
	{
		Virtual = 0,
		Start = 1,
		End = 2,
	}
}
