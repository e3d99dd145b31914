namespace ValleLia.Tools.Key {
	using System;

	/// <summary>
	/// 電気の項目のキー
	/// </summary>
	public struct ElectricKey {

		///<summary>ケーブルラック</summary>
		public const String ElRack = "ElRack";

		///<summary>ケーブルダクト</summary>
		public const String ElDuct = "ElDuct";

		///<summary>ラインウェイ</summary>
		public const String ElLaceway = "ElLaceway";

		///<summary>バスダクト</summary>
		public const String ElBusduct = "ElBusduct";

		///<summary>ケーブルラック・ケーブルダクト・鋼製電線管兼用</summary>
		public const String ElCablePipe = "ElCablePipe";

		///<summary>電線管類</summary>
		public const String ElPipe = "ElPipe";

		///<summary>鋼製薄電線管</summary>
		public const String ElPipeOfElThin = "ElPipe.ElThin";

		///<summary>薄塗鋼電線管</summary>
		public const String ElPipeOfElThick = "ElPipe.ElThick";

		///<summary>厚塗鋼電線管</summary>
		public const String ElPipeOfElThick2 = "ElPipe.ElThick2";

		///<summary>自定用１</summary>
		public const String ElPipeOfElPipe1 = "ElPipe.ElPipe1";

		///<summary>自定用２</summary>
		public const String ElPipeOfElPipe2 = "ElPipe.ElPipe2";

		///<summary>自定用３</summary>
		public const String ElPipeOfElPipe3 = "ElPipe.ElPipe3";

		///<summary>自定用４</summary>
		public const String ElPipeOfElPipe4 = "ElPipe.ElPipe4";

		///<summary>自定用５</summary>
		public const String ElPipeOfElPipe5 = "ElPipe.ElPipe5";

		///<summary>自定用６</summary>
		public const String ElPipeOfElPipe6 = "ElPipe.ElPipe6";

		///<summary>自定用７</summary>
		public const String ElPipeOfElPipe7 = "ElPipe.ElPipe7";

		///<summary>自定用８</summary>
		public const String ElPipeOfElPipe8 = "ElPipe.ElPipe8";

		///<summary>自定用９</summary>
		public const String ElPipeOfElPipe9 = "ElPipe.ElPipe9";

		///<summary>自定用１０</summary>
		public const String ElPipeOfElPipe10 = "ElPipe.ElPipe10";

		///<summary>自定用１１</summary>
		public const String ElPipeOfElPipe11 = "ElPipe.ElPipe11";

		///<summary>自定用１２</summary>
		public const String ElPipeOfElPipe12 = "ElPipe.ElPipe12";

		///<summary>自定用１３</summary>
		public const String ElPipeOfElPipe13 = "ElPipe.ElPipe13";

		///<summary>自定用１４</summary>
		public const String ElPipeOfElPipe14 = "ElPipe.ElPipe14";

		///<summary>可とう電線管</summary>
		public const String ElPipeOfElFlexible = "ElPipe.ElFlexible";

		///<summary>ボックス類</summary>
		public const String ElBox = "ElBox";

		///<summary>電線類</summary>
		public const String ElWire = "ElWire";

		///<summary>仮想幹線</summary>
		public const String VirtualMainLine = "VirtualMainLine";

		///<summary>仮想電線</summary>
		public const String VirtualWire = "VirtualWire";

		///<summary>バスダクトジョイント</summary>
		public const String ElBusductJoint = "ElBusductJoint";
	}
}
