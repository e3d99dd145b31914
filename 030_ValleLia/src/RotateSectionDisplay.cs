/*
 * A caption and three prompts issued in order: pick 2D shapes in the plan and confirm, give a base
 * point, then place them in the section view.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class RotateSectionDisplay
				{
					public const string Text01 = "編集方法";
					public const string Operation01 = "断面方向に回転する2D図形を平面ビューから選択して、右クリックの「確定(Enter)」を選択します";
					public const string Operation02 = "基準となる座標を指定します";
					public const string Operation03 = "断面ビューにマウスを移動し、配置する座標を指定します";
				}
			}
		}
	}
}
