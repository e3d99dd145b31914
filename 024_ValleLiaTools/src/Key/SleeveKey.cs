namespace ValleLia.Tools.Key {
	using System;

	/// <summary>
	/// スリーブの項目のキー
	/// </summary>
	public struct SleeveKey {

		///<summary>スリーブ</summary>
		public const String Sleeve = "Sleeve";

		///<summary>スリーブボックス</summary>
		public const String SleeveBox = "SleeveBox";

		///<summary>インサート</summary>
		public const String Insert = "Insert";
	}
}
