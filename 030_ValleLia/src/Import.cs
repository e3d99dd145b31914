/*
 * Japanese strings for reading an exchange file in the *.ceq format: dialog titles, progress text,
 * display options, organisation labels, name pairs, prompts and error messages.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class CEQdirect
			{
				public class Import
				{
					/// <summary>
					/// Uses the description|pattern filter form of .NET file dialogs, so only *.ceq
					/// files are listed.
					/// </summary>
					public const string Text01 = "BE-Bridgeファイル (*.ceq)|*.ceq";
					public const string Text02 = "読み込み";
					public const string Text03 = "BE-Bridgeファイルの読み込み";
					public const string Text04 = "BE-Bridgeファイルの解析中です";
					public const string Text05 = "BE-Bridge読み込み";
					public const string Text06 = "BE-Bridgeファイルを読んでいます";
					/// <summary>
					/// Text07 and Text08 are the two fill display choices, semi-transparent and
					/// solid.
					/// </summary>
					public const string Text07 = "半透明";
					public const string Text08 = "ベタ塗り";
					/// <summary>
					/// Text09 to Text23 are organisation names used as labels.
					/// </summary>
					public const string Text09 = "財団法人建設業振興基金";
					public const string Text10 = "(株)コモダ工業システムKMD";
					public const string Text11 = "ダイキン工業(株)";
					public const string Text12 = "(株)ダイテック (CAPE/TFAS)";
					public const string Text13 = "(株)ダイテック (U/KIT)";
					public const string Text14 = "(株)中電シーティーアイ";
					public const string Text15 = "(株)NYKシステムズ (Rebro)";
					public const string Text16 = "(株)アイ・ティ・フロンティア";
					public const string Text17 = "(株)四電工";
					public const string Text18 = "(株)竹中工務店";
					public const string Text19 = "タナックシステム(株)";
					public const string Text20 = "(株)図面ソフト";
					public const string Text21 = "(株)ナコス・コンピュータ・システムズ";
					public const string Text22 = "(株)シスプロ";
					public const string Text23 = "(株)ジオプラン";
					/// <summary>
					/// Text24 is a colon padded with spaces and Text25 a point suffix with a
					/// leading space.
					/// </summary>
					public const string Text24 = " ： ";
					public const string Text25 = " 点";

					public const string Text26 = "BE-Bridge形式を開く";
					public const string Text27 = "BE-Bridge形式の読み込み";
					public const string Text28 = "建築";
					/// <summary>
					/// Text29 to Text38 come in related pairs, such as the same term written with
					/// and without a long-vowel mark.
					/// </summary>
					public const string Text29 = "膨張(空調)";
					public const string Text30 = "膨張管(空調)";
					public const string Text31 = "スプリンクラ";
					public const string Text32 = "スプリンクラー";
					public const string Text33 = "ガス";
					public const string Text34 = "都市ガス";

					public const string Operation01 = "基準座標を指定します";

					/// <summary>
					/// {0} takes a version value: 9 gives "BE-Bridge Ver.9 のファイルに対応していません".
					/// </summary>
					public const string Message01 = "BE-Bridge Ver.{0} のファイルに対応していません";

					/// <summary>
					/// Ends with \n so that a detail can follow on its own line.
					/// </summary>
					public const string Message02 = "ファイルの読み込みに失敗しました。\n";

					/// <summary>
					/// Message03 to Message05 are short prefixes for read errors, creation errors
					/// and the unsupported-structure reason.
					/// </summary>
					public const string Message03 = "読み込みエラー:";
					public const string Message04 = "作成エラー:";
					public const string Message05 = "建築躯体に未対応のため";

					/// <summary>
					/// Puts the reason {0} on a new line after \r\n, inside full-width parentheses.
					/// </summary>
					public const string Error01 = "BE-Bridgeファイルへの読み込みに失敗しました。\r\n（{0}）";
					public const string Error02 = "部材データが存在しないBE-Bridgeファイルです。";
					public const string Error03 = "単線形状のサイズを入力してください";
				}
			}
		}
	}
}
