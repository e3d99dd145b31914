namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// レイヤの表示、参照などの状態の値。LayerThumbnailListViewItem の Display、Search などが持ちます。
	/// </summary>
	public static class LayerItemState
	{
		/// <summary>
		/// オフ。
		/// </summary>
		public const int Unchecked = 0;

		/// <summary>
		/// オン。
		/// </summary>
		public const int Checked = 1;

		/// <summary>
		/// 下のレイヤにオンとオフが混ざっている。
		/// </summary>
		public const int Checked2 = 2;
	}
}
