/*
 * One Japanese constant: the panel caption "drawing method".
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class FootingCubeCreate
				{
					public const string Text01 = "作図方法";
				}
			}
		}
	}
}
