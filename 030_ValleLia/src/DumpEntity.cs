/*
 * A title meaning "run method" and an error for a failed clipboard save.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class DumpEntity
				{
					public const string Text01 = "メソッドの実行";

					public const string Error01 = "クリップボードへの保存に失敗しました";
				}
			}
		}
	}
}
