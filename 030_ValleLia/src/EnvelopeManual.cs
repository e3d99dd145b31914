/*
 * Three prompts issued in order: select the element, then the first and the second point of the
 * line to hide.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class EnvelopeManual
				{
					public const string Operation01 = "手動包絡する躯体を選択します。";
					public const string Operation02 = "選択した要素内で非表示にする線上の１点目を指定します。";
					public const string Operation03 = "選択した要素内で非表示にする線上の２点目を指定します。";
				}
			}
		}
	}
}
