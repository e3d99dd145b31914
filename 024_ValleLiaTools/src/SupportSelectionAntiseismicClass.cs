namespace ValleLia.Tools {
	/// <summary>
	/// 指定所用の耐震クラスの列挙型
	/// </summary>
	public enum SupportSelectionAntiseismicClass {

		/// <summary>無効</summary>
		None = 0,

		/// <summary>普通</summary>
		B = 1,

		/// <summary>重要</summary>
		/// <remarks>支持材、取付け部材、取付け用ボルト、基礎ボルト等は30%割増</remarks>
		A = 2,

		/// <summary>S＋Ａ</summary>
		/// <remarks>支持材、取付け部材、取付け用ボルト、基礎ボルト等は60%割増</remarks>
		SA = 3
		,
		// 呼び出し側が使う項目
		AAndB = 4,
		AntiseismicSupportA = 5,
		AntiseismicSupportAs = 6,
		AntiseismicSupportB = 7,
		StandardSupport = 8,
		なし = 9,
	}
}
