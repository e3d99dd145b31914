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
	}
}
