/*
 * Prompts and size-description fragments for dimension-line text.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class Measure
				{
					public const string Text01 = "参照する寸法線を選択します";
					/// <summary>
					/// {0} takes a size in millimetres: 2.5 gives "( どの縮尺でも 2.5mmの大きさで表示 )"; Text03
					/// starts mid-phrase with で and has only a closing parenthesis.
					/// </summary>
					public const string Text02 = "( どの縮尺でも {0}mmの大きさで表示 )";
					public const string Text03 = "で {0}mmの大きさで表示 )";
					public const string Message01 = "文字のサイズを変更する寸法線を選択します";
				}
			}
		}
	}
}
