namespace ValleLia.Entities
{
	/// <summary>
	/// The points of a facility part that are kept by number.
	/// </summary>
	public static class FacilityPointArray
	{
		/// <summary>
		/// The numbers of a two-ended part's ends, as its chained items carry them.
		/// </summary>
		public static class ValueIndex
		{
			public const short Start = 1;
			public const short End = 2;
		}
	}
}
