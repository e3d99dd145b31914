using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// PreviewBitmapPartsのビットマップ取得パラメータ
	/// </summary>
	public class PreviewBitmapPartsItemArg
	{
		/// <summary>
		/// 行列情報
		/// </summary>
		public Matrix Matrix;
		/// <summary>
		/// 設定情報
		/// </summary>
		public SettingsProvider Params;
		/// <summary>
		/// 描画フラグ
		/// </summary>
		public bool Paint;
		/// <summary>
		/// true: 単部材
		/// </summary>
		public bool Single;
		/// <summary>
		/// true: 番号を表示する
		/// </summary>
		public bool ShowNo;
	}
}
