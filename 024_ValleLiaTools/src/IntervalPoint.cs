namespace ValleLia.Tools {
	using ValleLia.Math;

	/// <summary>
	/// 始点点情報
	/// </summary>
	public struct IntervalPoint {
		/// <summary> 外部ユニークID </summary>
		public uint ExternalID;

		/// <summary> 接続部固有ID </summary>
		public uint ID;

		/// <summary> 点座標 </summary>
		public Point Point;
	}
}
