namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 保温の表示範囲 (InsulationDisplayPanel; stored as its int under
	/// "Cmd.Facility.InsulationDisplayPanel.Mode").
	/// </summary>
	public enum InsulationDisplayMode
	{
		/// <summary>全てのビュー</summary>
		AllView = 0,
		/// <summary>平面図のビューのみ</summary>
		TopPlaneViewOnly = 1,
		/// <summary>現在のビューのみ</summary>
		CurrentViewOnly = 2,
	}
}
