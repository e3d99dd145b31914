namespace ValleLia.Tools.Key {
	/// <summary>
	/// 配管の項目のキー
	/// </summary>
	public struct PipeKey {
		/// <summary>配管</summary>
		public const string Pipe = "Pipe";
		/// <summary>フレキ配管</summary>
		public const string FlexiblePipe = "FlexiblePipe";
		/// <summary>一般継手</summary>
		public const string Joint = "Joint";
		/// <summary>バルプ</summary>
		public const string Valve = "Valve";
		/// <summary>特殊継手</summary>
		public const string SpecialJoint = "SpecialJoint";
		/// <summary>配管モジュール</summary>
		public const string PipeModule = "PipeModule";
		/// <summary>計測器</summary>
		public const string Gauge = "Gauge";
		/// <summary>金物類</summary>
		public const string MetalFitting = "MetalFitting";
		/// <summary>水道メータ</summary>
		public const string WaterMeter = "WaterMeter";
		/// <summary>都市ガスメータ</summary>
		public const string GasMeter2 = "GasMeter2";
		/// <summary>異種管接続継手</summary>
		public const string MeetingJoint = "MeetingJoint";
		/// <summary>ため桝類</summary>
		public const string GullySump = "GullySump";
		/// <summary>スプリンクラー</summary>
		public const string Sprinkler = "Sprinkler";
		/// <summary>パッキン</summary>
		public const string Packing = "Packing";
		/// <summary>溶接棒類（電気通信）</summary>
		public const string Weld = "Weld";
		/// <summary>分離器</summary>
		public const string Separator = "Separator";
		/// <summary>自動膨張油面調整器</summary>
		public const string Cell = "Cell";
		/// <summary>冷媒機器</summary>
		public const string RefrigerantUnit = "RefrigerantUnit";
		/// <summary>配管オプション</summary>
		public const string PipeOption = "PipeOption";
		/// <summary>管継手オプション</summary>
		public const string JointOption = "JointOption";
		/// <summary>バルプオプション</summary>
		public const string ValveOption = "ValveOption";

		/// <summary>バリ取り加工</summary>
		public const string Burring = "Burring";

		/// <summary>曲げ加工</summary>
		public const string PipeBend = "PipeBend";
	}
}
