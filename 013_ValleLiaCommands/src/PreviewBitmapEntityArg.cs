namespace ValleLia.Commands
{
	/// <summary>
	/// PreviewBitmapEntityのビットマップ取得のパラメータ
	/// </summary>
	public class PreviewBitmapEntityArg
	{
		/// <summary>
		/// 描画フラグ
		/// </summary>
		public bool Paint;
	}
}
