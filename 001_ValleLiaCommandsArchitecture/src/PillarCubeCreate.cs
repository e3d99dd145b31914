namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 角柱作成 (cube pillars are placed through FrameCreate); holds the drawing types that
	/// PillarCubeCreateContextPanel's type box lists.
	/// </summary>
	public static class PillarCubeCreate
	{
		/// <summary>作図タイプ, in the order of the type box's items.</summary>
		public enum PillarCubeCreateRadioType
		{
			/// <summary>矩形2点指定</summary>
			RectangleTwoPoints,
			/// <summary>中心指定</summary>
			CubeCenter,
			/// <summary>矩形4点指定</summary>
			RectangleFourPoints,
		}
	}
}
