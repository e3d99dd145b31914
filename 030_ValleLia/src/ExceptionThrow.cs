/*
 * A single Japanese application-error text containing the word TEST.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ExceptionThrow
				{
					public const string ExceptionError01 = "アプリケーションエラーTEST";
				}
			}
		}
	}
}
