/*
 * A size-list label, an "or more" label, a full-width plus sign and a duplicate-size message.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class SleeveSetting
				{
					public const string Text01 = "サイズリスト";
					public const string Text02 = "それ以上";
					public const string Text03 = "＋";

					/// <summary>
					/// Shown when a size that already exists in the list is entered again.
					/// </summary>
					public const string Message01 = "そのサイズはすでに定義されています。";
				}
			}
		}
	}
}
