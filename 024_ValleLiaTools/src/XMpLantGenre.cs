namespace ValleLia.Tools {
	/// <summary>
	/// XMPLANTの機器種別
	/// </summary>
	public enum XMpLantItemTypes {
		/// <summary>なし</summary>
		None,
		/// <summary>直管</summary>
		Pipe,
		/// <summary>ベンド</summary>
		PipeBend,
		/// <summary>チーズ</summary>
		Tee,
		/// <summary>フランジ</summary>
		Flange,
		/// <summary>ソケット</summary>
		Socket,
		/// <summary>ブロック</summary>
		Block,
		/// <summary>レジューサ</summary>
		Reducer,
		/// <summary>弁類</summary>
		Valve,
		/// <summary>直ダクト</summary>
		SpiralDuct,
		/// <summary>曲りダクト</summary>
		SpiralDuctBend,
		/// <summary>分岐ダクト</summary>
		SpiralDuctTee,
		/// <summary>接続短管</summary>
		SpiralDuctSocket,
		/// <summary>径違い</summary>
		SpiralDuctReducer
		,
		// 呼び出し側が使う項目
		Bend = 14,
	}

	/// <summary>
	/// XMPLANTの弁類種別
	/// </summary>
	public enum XMpLantValveTypes {
		/// <summary>なし</summary>
		None,
		/// <summary>直型弁類</summary>
		StraightValve,
		/// <summary>Ｌ型弁類</summary>
		AngleValve
	}
}
