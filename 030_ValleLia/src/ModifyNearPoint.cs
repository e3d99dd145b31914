/*
 * Caption, an option to change the leader angle, and a destination prompt.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ModifyNearPoint
				{
					public const string PanelText01 = "作図方法";
					public const string Text01 = "引出し角度を変更する";
					public const string Operation01 = "変更先の位置を指定します";
				}
			}
		}
	}
}
