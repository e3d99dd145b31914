namespace ValleLia.Tools.IFCdirect {
	/// <summary>
	/// 保温の出力方法の列挙型
	/// </summary>
	public enum InsulationDrawings {
		/// <summary>なし</summary>
		None,
		/// <summary>径を置き換える</summary>
		ReplaceDiameter,
		/// <summary>IFCの型を作成する</summary>
		CreateIfcType,
		WithDiameterOut = 3,
		WithIfcCoveringType = 4,
	}
}
