namespace ValleLia.Tools {
	/// <summary>
	/// チャート作成ツールにてリストを作成した際、ヘッダ書式種別を定めた列挙型
	/// </summary>
	public enum PropertyExportHeaderTypes {
		/// <summary>
		/// プロパティの項目名が表示される。
		/// </summary>
		PropertyItem,

		/// <summary>
		/// ステムコードが表示される。
		/// </summary>
		StemCode,

		/// <summary>
		///  プロパティの項目名とステムコードの両方が表示される。
		/// </summary>
		Both
		,
		// 呼び出し側が使う項目
		Plain = 3,
		PropertyStemCode = 4,
	}
}
