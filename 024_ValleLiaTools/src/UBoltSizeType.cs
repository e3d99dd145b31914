namespace ValleLia.Tools {
	/// <summary>
	/// Ｕボルトのサイズ種別
	/// </summary>
	public enum UBoltSizeType {
		/// <summary>無効</summary>
		Unknown,
		/// <summary>Ａ種</summary>
		A,
		/// <summary>ＶＰ種</summary>
		VP
	}
}
