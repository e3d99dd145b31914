namespace ValleLia.Tools {
	/// <summary>シミュレーション種別</summary>
	public enum SimulationClassification : short {
		/// <summary>未分類</summary>
		Unknown = 0,
		/// <summary>配管圧力損失計算</summary>
		PipeResistance = 0x1000,
		/// <summary>ダクト圧力損失計算</summary>
		DuctPressureLoss = 0x2000,
		/// <summary>ダクト排煙計算</summary>
		DuctSmokeExhaust = 0x2001,
		// 呼び出し側が使う項目 (the lifting height is the pipe resistance calculation, the static
		// pressure the duct pressure loss one)
		Density = 8194,
		DistributedDisaster = 8195,
		LiftingHeight = PipeResistance,
		LiftingHeightMainType = 8198,
		sc0x1000_LiftingHeight = PipeResistance,
		sc0x2000_StaticPressure = DuctPressureLoss,
		sc0x2001_Duct = DuctSmokeExhaust,
		SmokeExhaust = DuctSmokeExhaust,
		SmokeExhaustFan = 8205,
		SpotFan = 8206,
		StaticPressure = DuctPressureLoss,
		StaticPressureMainType = 8208,
		StaticPressureReturnType = 8209,
		SupplyAndExhaust = 8210,
	}
}
