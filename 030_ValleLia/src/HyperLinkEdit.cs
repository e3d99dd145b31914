/*
 * Dialog titles, a continue question and four errors for editing hyperlinks.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class HyperLinkEdit
				{
					public const string Text01 = "ハイパーリンクの追加";
					public const string Text02 = "ファイルを開く";
					public const string Message01 = "既に同名の設定を持つ要素が存在しますが、続行しますか？";

					/// <summary>
					/// Errors cover an empty link name, an empty address, an invalid address and a
					/// name that already exists.
					/// </summary>
					public const string Error01 = "リンク名称が空欄です。";
					public const string Error02 = "アドレスが空欄です。";
					public const string Error03 = "無効なアドレスです。";
					public const string Error04 = "既に同名の設定が存在します。";
				}
			}
		}
	}
}
