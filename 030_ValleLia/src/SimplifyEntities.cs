/*
 * Text for reducing polyline vertices: title, caption, result messages with count formats, and two
 * hints.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class SimplifyEntities
				{
					public const string Text01 = "ポリラインの簡略化";
					public const string PanelText01 = "簡略化";

					/// <summary>
					/// Message01 to Message03 end in newlines so that the count lines can be
					/// appended.
					/// </summary>
					public const string Message01 = "ポリラインの通過点を簡略化しました。\n\n";
					public const string Message02 = "簡略化できるポリラインはありません。\n\n";
					public const string Message03 = "・簡略化したポリラインの通過点総数\n";
					public const string MessageFormat01 = "・ポリラインの要素数 = {0:#,0}";
					public const string MessageFormat02 = "・簡略化したポリラインの要素数 = {0:#,0}\n";
					public const string MessageFormat03 = "      変換前( {0:#,0}個 )　⇒　変換後( {1:#,0}個 )";

					public const string Operation01 = "[開始する]ボタンを押して､図面全体のポリラインを簡略化します";
					public const string Operation02 = "ポリラインを選択し､[開始する]ボタンを押します。選択したポリラインを簡略化します";
				}
			}
		}
	}
}
