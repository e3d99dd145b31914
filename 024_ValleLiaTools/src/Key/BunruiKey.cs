namespace ValleLia.Tools.Key {
	using System;

	/// <summary>
	/// 分類種別
	/// </summary>
	public struct BunruiKey {
		/// <summary>配管・ダクト</summary>
		public const String PipeOrDuct = "PipeOrDuct";
		/// <summary>電気</summary>
		public const String Electric = "Electric";
		/// <summary>機械</summary>
		public const String Machine = "Machine";
		/// <summary>鉄骨</summary>
		public const String Steel = "Steel";
		/// <summary>スリーブ・インサート</summary>
		public const String SleeveOrInsert = "SleeveOrInsert";
		/// <summary>建築</summary>
		public const String Architecture = "Architecture";
		/// <summary>軽鉄</summary>
		public const String LightGaugeSteel = "LightGaugeSteel";
	}
}
