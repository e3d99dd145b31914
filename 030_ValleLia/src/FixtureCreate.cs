/*
 * Door and window placement text: menu actions for changing the part and the base point, dialog
 * titles, a placement prompt and an error when no part is chosen.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class FixtureCreate
				{
					public const string Text01 = "部材の変更";
					public const string Text02 = "基準点の変更";
					public const string Text03 = "基準点のリセット";
					/// <summary>
					/// Text04 and Text05 are the placement titles, while CreateDialogText01 and 02
					/// are the bare words door and window.
					/// </summary>
					public const string Text04 = "扉の配置";
					public const string Text05 = "窓の配置";
					public const string CreateDialogText01 = "扉";
					public const string CreateDialogText02 = "窓";

					public const string Operation01 = "配置する位置を指定します。";
					public const string Error01= "部材が選択されていません。";
				}
			}
		}
	}
}
