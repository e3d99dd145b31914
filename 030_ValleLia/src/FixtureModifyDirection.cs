/*
 * One prompt asking for the position at which to change direction.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class FixtureModifyDirection
				{
					public const string Operation01 = "向きを変更する位置を指定します";
				}
			}
		}
	}
}
