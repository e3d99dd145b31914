namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// ルート要素の両端の接続口の番号（FacilityEntity.get_ChainedItem に渡す、1 から数える番号）です。
	/// </summary>
	public static class ChainEnd
	{
		/// <summary>始点側の接続口</summary>
		public const short StartPoint = 1;

		/// <summary>終点側の接続口</summary>
		public const short EndPoint = 2;
	}
}
