/*
 * Holds one flag passed when PreviewBitmapEntities gets a bitmap.
 */
namespace ValleLia.Commands
{
	/// <summary>
	/// PreviewBitmapEntitiesのビットマップ取得パラメータのクラス
	/// </summary>
	public class PreviewBitmapEntitiesArg
	{
		public bool EnabledMinWH;
	}
}
