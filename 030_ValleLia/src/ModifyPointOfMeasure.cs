/*
 * An "edit method" caption and a destination prompt.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ModifyPointOfMeasure
				{
					public const string PanelText01 = "編集方法";
					public const string Operation01 = "変更先の位置を指定します";
				}
			}
		}
	}
}
