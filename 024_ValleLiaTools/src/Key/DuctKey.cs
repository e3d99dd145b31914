namespace ValleLia.Tools.Key {
	using System;

	/// <summary>
	/// ダクトの項目のキー
	/// </summary>
	public struct DuctKey {

		///<summary>角ダクト</summary>
		public const String Duct = "Duct";

		///<summary>丸ダクト</summary>
		public const String CircleDuct = "CircleDuct";

		///<summary>スパイラルダクト</summary>
		public const String SpiralDuct = "SpiralDuct";

		///<summary>フレキシブルダクト</summary>
		public const String FlexibleDuct = "FlexibleDuct";

		///<summary>配管ダクト</summary>
		public const String PipeDuct = "PipeDuct";

		///<summary>チャンバー</summary>
		public const String Chamber = "Chamber";

		///<summary>防音エルボ</summary>
		public const String SilentElbow = "SilentElbow";

		///<summary>消音器</summary>
		public const String Silencer = "Silencer";

		///<summary>ダンパー</summary>
		public const String Damper = "Damper";

		///<summary>ＶＡＶ</summary>
		public const String VAV = "VAV";

		///<summary>ＣＡＶ</summary>
		public const String CAV = "CAV";

		///<summary>キャンバス</summary>
		public const String Canvas = "Canvas";

		///<summary>16T付属品</summary>
		public const String t16 = "t16";

		///<summary>ガスケット</summary>
		public const String Gasket = "Gasket";

		///<summary>山形鋼枠</summary>
		public const String EdgeFlange = "EdgeFlange";

		///<summary>平織金網</summary>
		public const String EdgeWovenWire = "EdgeWovenWire";

		///<summary>計測口</summary>
		public const String AirVolumeMeasurementPort = "AirVolumeMeasurementPort";

		///<summary>スパイラルダクトジョイント</summary>
		public const String SpiralDuctJoint = "SpiralDuctJoint";

		///<summary>丸ダクトジョイント</summary>
		public const String CircleDuctJoint = "CircleDuctJoint";

		///<summary>パイプジョイント</summary>
		public const String PipeDuctJoint = "PipeDuctJoint";

		///<summary>パイプダクトダンパー</summary>
		public const String PipeDuctDamper = "PipeDuctDamper";

		///<summary>吹出口</summary>
		public const String Diffuser = "Diffuser";

		///<summary>アネモ型吹出口</summary>
		public const String DiffuserAnemo = "Diffuser.Anemo";

		///<summary>パン型吹出口</summary>
		public const String DiffuserPan = "Diffuser.Pan";

		///<summary>収切型吹出口</summary>
		public const String DiffuserRegister = "Diffuser.Register";

		///<summary>ライン型吹出口</summary>
		public const String DiffuserLinear = "Diffuser.Linear";

		///<summary>ノズル型吹出口</summary>
		public const String DiffuserNozzle = "Diffuser.Nozzle";

		///<summary>パンカー</summary>
		public const String DiffuserPanker = "Diffuser.Panker";

		///<summary>ベントキャップ</summary>
		public const String DiffuserBendcap = "Diffuser.Bendcap";

		///<summary>ウェザーカバー</summary>
		public const String DiffuserWeatherCover = "Diffuser.WeatherCover";

		///<summary>吹出し口ネック</summary>
		public const String Neck = "Neck";

		///<summary>吹出口ボックス</summary>
		public const String DiffuserBox = "Diffuser.Box";

		///<summary>排煙口</summary>
		public const String Smoke = "Smoke";

		///<summary>排煙口ボックス</summary>
		public const String SmokeBox = "Smoke.Box";

		///<summary>ギャラリー</summary>
		public const String Gallery = "Gallery";

		///<summary>ギャラリー用チャンバー</summary>
		public const String GalleryChamber = "Gallery.Chamber";

		///<summary>フード</summary>
		public const String Hood = "Hood";

		///<summary>紙ダクト</summary>
		public const String CardboardDuct = "CardboardDuct";

		///<summary>紙ダクトジョイント</summary>
		public const String CardboardDuctJoint = "CardboardDuctJoint";
	}
}
