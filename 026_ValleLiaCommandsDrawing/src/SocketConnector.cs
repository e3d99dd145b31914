namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Chained item numbers of a route's two connectors, as get_ChainedItem takes them: HeadIn is
	/// the start side (item 1, the route's StartPoint) and HeadOut the end side (item 2, EndPoint).
	/// </summary>
	public static class SocketConnector
	{
		public const short HeadIn = 1;
		public const short HeadOut = 2;
	}
}
