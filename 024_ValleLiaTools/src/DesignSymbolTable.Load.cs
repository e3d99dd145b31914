/*
 * Replaces the table's contents with the items read from a stream. Reading comes first, so an
 * exception from Read leaves the images and folders as they were. Only then are the old images and
 * folders discarded, the items added back one by one, and ConvertData run with the version the
 * reader found.
 */
namespace ValleLia.Tools;

using System.Collections.Generic;
using System.IO;

public partial class DesignSymbolTable
{
	// ストリームから読み込み、古い版のデータは ConvertData で今の版に合わせる
	public void Load(Stream stream, string programDefaultDir, string commonDir, bool convertSymbol, bool convertSymbolEl)
	{
		var reader = new DesignSymbolReader(stream); // デザインシンボルリーダー
		var items = new List<DesignSymbolItem>(); // 読み込んだ項目
		reader.Read(ref items); // 項目を読み込む
		DeleteImage(); // 保持している画像をすべて破棄
		folders.Clear(); // 今の内容を捨てる
		foreach (DesignSymbolItem item in items) // 各項目について
		{
			Add(item); // フォルダに振り分けて追加する
		}
		ConvertData((int)reader.Version, programDefaultDir, commonDir, convertSymbol, convertSymbolEl); // 版に応じて変換する
	}
}
