namespace ValleLia.Tools {
	/// <summary>
	/// 帳連携室タグの位置とする種別列挙
	/// </summary>
	public enum LinkedChartRoomHeaderPosition {
		/// <summary>
		/// なし
		/// </summary>
		None,

		/// <summary>
		/// 最上部
		/// </summary>
		Topmost,

		/// <summary>
		/// 最左部
		/// </summary>
		Leftmost
	}
}
