/*
 * One prompt asking for a structural element and a polyline to use as the opening outline.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class TestOpeningCreate
				{
					public const string Operation01 = "開口を空ける躯体と､開口形状として使用するポリラインを選択してください。";
				}
			}
		}
	}
}
