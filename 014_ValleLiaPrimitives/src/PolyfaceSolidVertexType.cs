namespace ValleLia.Primitives
{
	/// <summary>
	/// Kind of a vertex of a PolyfaceSolid outline: a corner joined by straight edges, or the middle
	/// point of an arc whose ends are the corners on either side.
	/// </summary>
	public enum PolyfaceSolidVertexType
	{
		Edge = 1,
		Arc = 2,
		// other names the callers use
		Normal = Edge,
		Line = Edge,
		StartPoint = Edge,
		Between = Arc,
		VertexType_2 = Arc,
	}
}
