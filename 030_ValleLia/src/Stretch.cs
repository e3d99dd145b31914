/*
 * Three prompts issued in order: two corners of the stretch rectangle, elements to exclude
 * confirmed with Enter, then source and destination points.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class Stretch
				{
					public const string Operation01 = "ストレッチする矩形範囲の対角2点を指定します。";
					public const string Operation02 = "ストレッチさせない要素を選択し、右クリックの｢確定(Enter)｣を選択します。";
					public const string Operation03 = "ストレッチの移動元と移動先の2点を指定します。";
				}
			}
		}
	}
}
