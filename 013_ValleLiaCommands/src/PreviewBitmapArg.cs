using ValleLia.Math;
using System.Drawing;

namespace ValleLia.Commands
{
	/// <summary>
	/// PreviewBitmapのシェーディング付きビットマップ取得のパラメータ
	/// </summary>
	public class PreviewBitmapArg
	{
		/// <summary>
		/// ビュー
		/// </summary>
		public View View;
		/// <summary>
		/// ビューの倍率
		/// </summary>
		public double ViewScale;
		/// <summary>
		/// 画像サイズ
		/// </summary>
		public Size BitmapSize;
		/// <summary>
		/// 背景色
		/// </summary>
		public Color BackColor;

		/// <summary>
		/// 陰線を消すとき true
		/// </summary>
		public bool Hidden;

		/// <summary>
		/// 基準点表示
		/// </summary>
		public bool ShowBasepoint;
	}
}
