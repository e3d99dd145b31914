namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// The number an alignment point carries in SpotCreateAlignmentItems: a point on a side line
	/// carries no chained item (0); the centre carries chained item 1, where the part starts.
	/// </summary>
	public enum SpotCreateAlignmentKind
	{
		SideLine = 0,
		Center = 1,
	}

	/// <summary>
	/// The numbers of the two ends of a part laid out by alignment: the centre of chained item 1
	/// and the edge at chained item 2.
	/// </summary>
	public enum SpotCreateAlignmentSubs
	{
		Center = 1,
		Edge = 2,
	}
}
