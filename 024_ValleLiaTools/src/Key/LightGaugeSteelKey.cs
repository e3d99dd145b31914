namespace ValleLia.Tools.Key {
	using System;

	/// <summary>
	/// 軽鉄の項目のキー
	/// </summary>
	public struct LightGaugeSteelKey {

		///<summary>天井下地材</summary>
		public const String LightGaugeSteel_Ceiling = "LightGaugeSteel_Ceiling";

		///<summary>天井Ｓバータイプ</summary>
		public const String LightGaugeSteel_CeilingOfSBarType = "LightGaugeSteel_Ceiling.SBarType";

		///<summary>天井Ｗバータイプ</summary>
		public const String LightGaugeSteel_CeilingOfWBarType = "LightGaugeSteel_Ceiling.WBarType";

		///<summary>天井Ｃチャンネルタイプ</summary>
		public const String LightGaugeSteel_CeilingOfCChannelType = "LightGaugeSteel_Ceiling.CChannelType";

		///<summary>壁下地材共通部品</summary>
		public const String LightGaugeSteel_Wall = "LightGaugeSteel_Wall";

		///<summary>壁ランナータイプ</summary>
		public const String LightGaugeSteel_WallOfRunnerType = "LightGaugeSteel_Wall.RunnerType";

		///<summary>壁スタッドタイプ</summary>
		public const String LightGaugeSteel_WallOfStudType = "LightGaugeSteel_Wall.StudType";

		///<summary>壁Ｓスタッドタイプ</summary>
		public const String LightGaugeSteel_WallOfSStudType = "LightGaugeSteel_Wall.SStudType";

		///<summary>壁防振タイプ</summary>
		public const String LightGaugeSteel_WallOfAntiVibrarionType = "LightGaugeSteel_Wall.AntiVibrarionType";
	}
}
