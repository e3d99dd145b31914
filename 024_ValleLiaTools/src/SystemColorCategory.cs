namespace ValleLia.Tools {
	/// <summary>
	/// 色の分類
	/// </summary>
	public enum SystemColorCategory {
		/// <summary>システム色</summary>
		Normal,

		/// <summary>グループウェア色</summary>
		CG,

		/// <summary>ディスクリート色</summary>
		Other,

		/// <summary>バー類の色</summary>
		Fix
	}
}
