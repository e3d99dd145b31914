/*
 * Japanese strings for reading another drawing file into the current one: a file-dialog filter,
 * dialog titles, notices about elements updated on load, and load errors.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class Composite
				{
					/// <summary>
					/// Uses the description|pattern form of .NET file dialog filters, so the dialog
					/// lists only *.reb files.
					/// </summary>
					public const string Text01 = "Rebro 図面ファイル (*.reb)|*.reb";
					public const string Text02 = "読み込み";
					public const string Text03 = "合成図面の読み込み";
					public const string Text04 = "図面コンバート";
					/// <summary>
					/// Text05 and Text06 are single symbols, a middle dot and a not-equal sign.
					/// </summary>
					public const string Text05 = "・";
					public const string Text06 = "≠";
					public const string Text07 = "Rebro図面の読み込み(レイアウト追加)";
					public const string Text08 = "レイアウトグループ1";

					/// <summary>
					/// Message01 and Message02 end with two newlines, so anything appended starts
					/// after a blank line.
					/// </summary>
					public const string Message01 = "この図面に作図されている以下の要素は、機能アップのため仕様が変更されました。\n\n";
					public const string Message02 = "この図面に作図されている以下の要素は、仕様変更のため更新されました。\n\n";
					public const string Message03 = "隠線処理を解除し、新しい仕様に置き換えます。\n";
					public const string Message05 = "レイアウトが選択されていません。";

					/// <summary>
					/// Uses \r\n breaks, unlike the \n in the other messages, and ends with one.
					/// </summary>
					public const string Error01 = "図面のバージョンが「Rebro 2008 SP3」より古い場合は読み込むことができません。\r\n現在のRebroで保存しなおしてから読み込んでください。\r\n";
					/// <summary>
					/// The floor skipped on load shares its name with another but differs in Z
					/// height.
					/// </summary>
					public const string Error02 = "同名でフロア高さ（Z座標値）が異なるフロア情報が存在しました。\nこのフロアは読み込まれません。";

					public const string Operation01 = "基準座標を指定します";
				}
			}
		}
	}
}
