/*
 * Text for writing an exchange file: titles, failure messages, a base-coordinate prompt and a
 * summary block of labelled counts.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class CEQdirect
			{
				public class Export
				{
					public const string Text01 = "BE-Bridgeファイルの書き出し";
					public const string Text02 = "BE-Bridge出力";

					public const string Message01 = "レイアウトまたは、ビューが存在しません。";
					/// <summary>
					/// Says that no parts were found and that an empty file was still written,
					/// split over two lines by \n.
					/// </summary>
					public const string Message02 = "部材が存在しません。\n空のBE-Bridgeファイルを出力しました。";
					/// <summary>
					/// Message03 ends with an open parenthesis, while Message04 carries the same
					/// text ending in a full stop.
					/// </summary>
					public const string Message03 = "※CEQ出力に失敗しました(";
					public const string Message04 = "※CEQ出力に失敗しました。";

					/// <summary>
					/// Message05 begins with \r\n, and each label after it ends in one or two tabs,
					/// so a value appended to each label starts at a tab stop.
					/// </summary>
					public const string Message05 = "\r\n[BE-Bridgeファイルの書き出し]";
					public const string Message06 = "バージョン\t\t";
					public const string Message07 = "総部材数\t\t";
					public const string Message08 = "配管部材数\t";
					public const string Message09 = "ダクト部材数\t";
					public const string Message10 = "空調器具部材数\t";
					public const string Message11 = "電気部材数\t";
					public const string Message12 = "機器部材数\t";
					public const string Message13 = "建築部材数\t";

					public const string Operation01 = "基準座標を指定します";
				}
			}
		}
	}
}
