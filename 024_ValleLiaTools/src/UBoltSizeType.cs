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
		,
		// 呼び出し側が使う項目
		Normal = 3,
		SekisyoType = 4,
		Size = 5,
		VpType = 6,
	}
}
