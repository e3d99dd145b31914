/*
 * A title, a save-failure message and five labels for element checks.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class TestPartsErrCheck
				{
					public const string Text01 = "エラーチェック";
					public const string Message01 = "ファイルの保存に失敗しました。";
					/// <summary>
					/// The labels name empty text, zero-length lines, arcs and circles, and fill
					/// areas with hidden-line processing off.
					/// </summary>
					public const string Error01 = "文字が空の要素";
					public const string Error02 = "線が0の要素";
					public const string Error03 = "円弧が0の要素";
					public const string Error04 = "円が0の要素";
					public const string Error05 = "塗り領域が隠線OFFの要素";
				}
			}
		}
	}
}
