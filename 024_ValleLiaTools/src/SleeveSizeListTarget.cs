namespace ValleLia.Tools {

	/// <summary>
	/// 孔寸法リストの対象元
	/// </summary>
	public enum SleeveSizeListTarget {
		/// <summary>梁</summary>
		Beam,
		/// <summary>スチール梁</summary>
		SteelBeam,
		/// <summary>壁</summary>
		Wall,
		/// <summary>床</summary>
		Floor,
		/// <summary>その他</summary>
		Other
	}
}
