/*
 * Error messages and prompts for copying elements to the clipboard or registering them in a
 * library.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class Copy
				{
					public const string Error01 = "クリップボードに保存するためのデータ作成に失敗しました。\n";
					public const string Error02 = "クリップボードへの保存に失敗しました";
					/// <summary>
					/// Ends with an open parenthesis and no closing one.
					/// </summary>
					public const string Error03 = "ライブラリへの登録に失敗しました。(";
					/// <summary>
					/// Error04 and Error05 form one sentence around a count placed between them, as
					/// Error04 + "3" + Error05; Error06 and Error07 do the same for equipment
					/// numbers.
					/// </summary>
					public const string Error04 = "リンク先が一緒に指定されなかったサイズ文字が";
					public const string Error05 = "個あります。これらのサイズ文字はコピーされません。";
					public const string Error06 = "リンク先が一緒に指定されなかった機器番号が";
					public const string Error07 = "個あります。これらの機器番号はコピーされません。";

					public const string Operation01 = "ライブラリに登録する要素を指定します";
					public const string Operation02 = "コピーする要素を指定します";
					public const string Operation03 = "基準となる位置を指定します";
				}
			}
		}
	}
}
