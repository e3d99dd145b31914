/*
 * Prompts for changing a dimension value: pick the line, type the value, or select the line.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class MeasureEdit
				{
					/// <summary>
					/// Operation01 asks to specify the line, while Operation03 asks to select it.
					/// </summary>
					public const string Operation01 = "寸法値を変更する寸法線を指定します";
					public const string Operation02 = "寸法値を入力してください";
					public const string Operation03 = "寸法値を変更する寸法線を選択します";
				}
			}
		}
	}
}
