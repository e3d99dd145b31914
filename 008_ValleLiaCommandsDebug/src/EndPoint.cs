namespace ValleLia.Commands.Debug
{
	/// <summary>
	/// 経路要素の両端の接続口番号（get_ChainedItem の番号：ConnectPort.PortNo と同じ）
	/// </summary>
	public static class EndPoint
	{
		/// <summary>始端</summary>
		public const short Start = 1;
		/// <summary>終端</summary>
		public const short End = 2;
	}
}
