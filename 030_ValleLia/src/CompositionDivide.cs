/*
 * Text for breaking composite lines, points and faces back into plain ones, including result lines
 * built from three format strings.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class CompositionDivide
				{
					public const string Text01 = "複合図形の分解";
					public const string PanelText01 = "分解";

					/// <summary>
					/// Message01 and Message03 end in \n so that the per-type format lines can
					/// follow directly.
					/// </summary>
					public const string Message01 = "複合図形の分解ができませんでした\n";
					public const string Message02 = "複合線・複合点・複合面がみつかりませんでした。";
					public const string Message03 = "複合図形の分解をしました\n";

					public const string Operation01 = "[開始する]ボタンを押して､図面全体の複合線・複合点・複合面を分解します";
					public const string Operation02 = "複合線・複合点・複合面を選択し､[開始する]ボタンを押します。選択した複合線・複合点・複合面を分解します";

					/// <summary>
					/// Each format shows a before and after count with thousands separators and
					/// ends in \n; 1234 and 5678 give "・複合線( 1,234個 ) -&gt; 線( 5,678個 )".
					/// </summary>
					public const string Format01 = "・複合線( {0:#,0}個 ) -> 線( {1:#,0}個 )\n";
					public const string Format02 = "・複合点( {0:#,0}個 ) -> 点( {1:#,0}個 )\n";
					public const string Format03 = "・複合面( {0:#,0}個 ) -> 面( {1:#,0}個 )\n";
				}
			}
		}
	}
}
