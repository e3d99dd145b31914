namespace ValleLia.Tools {
	/// <summary>
	/// 敷きならべ対象種類
	/// </summary>
	public enum InsertTarget {
		/// <summary> 一般配管 </summary>
		Pipe,
		/// <summary> 冷媒配管 </summary>
		RefrigerantPipe,
		/// <summary> 角ダクト </summary>
		Duct,
		/// <summary> スパイラルダクト </summary>
		SpiralDuct,
		/// <summary> フレキシブルダクト </summary>
		FlexibleDuct,
		/// <summary> 丸ダクト </summary>
		CircleDuct,
		/// <summary> ケーブルラック </summary>
		CableRack,
		/// <summary> バスダクト </summary>
		BusDuct,
		/// <summary> ケーブルダクト </summary>
		CableDuct,
		/// <summary> ラインウェイ </summary>
		Laceway,
		/// <summary> 電気配管 </summary>
		ElPipe,
		/// <summary> ダンパー(角) </summary>
		DamperRect,
		/// <summary> ダンパー(丸) </summary>
		DamperCircle,
		// 呼び出し側が使う項目
		DamperDuct1 = 13,
		DamperPipe = 14,
		ElBusduct = 15,
		ElDuct = 16,
		ElLaceway = 17,
		ElPiping = 18,
		FlowControlDeviceForChipreader = 19,
		Rack = 20,
		SpiralDuctFlex = 21,
	}
}
