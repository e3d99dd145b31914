/*
 * Holds design symbol folders keyed by full folder ID and moves them between files, key/value
 * dictionaries and older data versions. Items come in through Add, which creates a folder on first
 * use, or through Read, which rebuilds the whole table. Save flattens every folder's items into
 * one list for a writer built with version 6. ConvertData upgrades the table step by step: each
 * step runs when the stored version is below its number, so older data passes through every later
 * step in order. The upgrade helpers load default tables from programDefaultDir, then copy, insert
 * or overwrite matching items in this table's folders; DeleteUnnecessarySheetFile and DeleteImage
 * deal with sheet files and held images.
 */
namespace ValleLia.Tools;

using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;

// デザインシンボルテーブルクラス
public partial class DesignSymbolTable : IEnumerable, IDisposable
{
	// フィールド＆プロパティ
	private Dictionary<string, DesignSymbolFolder> folders; // デザインシンボルのフォルダ
	/// <summary>
	/// The getter throws KeyNotFoundException for an unknown ID, so call ContainsKey first. The
	/// setter adds or replaces and does not check that value.FolderFullID matches the key.
	/// </summary>
	public DesignSymbolFolder this[string folderFullID]
	{
		get { return folders[folderFullID]; }
		set { folders[folderFullID] = value; }
	}
	public int Count { get { return folders.Count; } } // フォルダの数

	// コンストラクタ
	public DesignSymbolTable()
	{
		folders = new Dictionary<string, DesignSymbolFolder>();
	}

	//--------------------------------------------------------------------------
	// [ IEnumerableを実装 ]
	//--------------------------------------------------------------------------
	public virtual IEnumerator GetEnumerator()
	{
		// Folders are enumerated in Dictionary order, not sorted. Save and Write emit items and
		// folders in this order.
		return folders.Values.GetEnumerator(); // デザインシンボルのフォルダの列挙子を返す
	}
	
	//--------------------------------------------------------------------------
	// [ 追加 ]
	//--------------------------------------------------------------------------
	// フォルダIDのキーを登録しているかどうかを取得する
	public bool ContainsKey(string folderFullID)
	{
		return folders.ContainsKey(folderFullID); // folderFullIDのキー値があるかどうかを返す
	}
	// 項目を追加する
	public bool Add(DesignSymbolItem item)
	{
		// An item with a null or empty folder ID is rejected with false, and no folder is created
		// for it.
		if (item.FolderFullID == null || item.FolderFullID == string.Empty) // フルIDが空のとき
		{
			return false; // falseを返す
		}
		// A folder is created on first use, so Add succeeds for any non-empty ID. Two items with
		// the same FolderFullID end up in one shared folder.
		if (folders.ContainsKey(item.FolderFullID) == false) // フルIDが指定したフルIDを含まないとき
		{
			var folder = new DesignSymbolFolder(); // デザインシンボルフォルダを作成
			folder.FolderFullID = item.FolderFullID; // folderのフルIDにフルIDを設定する
			folders[folder.FolderFullID] = folder; // foldersのfolder.folderFullIDのキー値に格納する
		}
		folders[item.FolderFullID].Add(item); // folders.item.folderFullIDのキー値に追加する
		return true; // trueを返す
	}
	// フォルダを指定して追加する
	public void Add(DesignSymbolFolder folder)
	{
		// Replaces any folder already stored under the same ID. The old folder's items leave the
		// table and are not merged into the new one.
		folders[folder.FolderFullID] = folder; // foldersのfolderのフルIDのキー値に格納する
	}
	// フォルダを指定して削除する
	public void Remove(string folderFullID)
	{
		// An unknown ID is ignored.
		if (folders.ContainsKey(folderFullID) == true) // フルIDに指定したフルIDが含まれているとき
		{
			folders.Remove(folderFullID); // foldersの指定したフルIDを削除
		}
	}

	//--------------------------------------------------------------------------
	// [ ファイル入出力 ]
	//--------------------------------------------------------------------------
	public bool Load(string fileName, string programDefaultDir, string commonDir, bool convertSymbol, bool convertSymbolEl)
	{
		var streamread = default(FileStream); // ファイルストリームを宣言
		bool result = default(bool); // 結果の変数をdefaultで宣言
		result = true; // resultをtrueにする
		streamread = null; // streamreadをnullにする
		try { // 例外があるかもしれない処理
			// Any exception is swallowed and reported as false, whether it comes from opening the
			// file or from the stream overload's work. The stream is closed on both paths.
			streamread = new FileStream(fileName, FileMode.Open, FileAccess.Read); // ファイルストリームのstreamreadのインスタンスを指定したファイル名・アクセス権で作成
			this.Load(streamread, programDefaultDir, commonDir, convertSymbol, convertSymbolEl); // streamreadを読み込む
			streamread.Close(); //閉じる
		} catch (Exception) { // 例外があったとき
			if ((streamread != null)) { // streamreadがnullでないとき
				streamread.Close(); // streamreadを閉じる
			}
			result = false; // resultをfalseに設定する
		}
		return result; // resultを返す
	}
	public bool Load(string fileName, string programDefaultDir, string commonDir)
	{
		// Loads without either symbol conversion flag.
		return this.Load(fileName, programDefaultDir, commonDir, false, false); // 指定したファイル名を読み込む
	}
	public bool Load(Stream stream, string programDefaultDir, string commonDir)
	{
		// Returns true whatever happens, because exceptions from the stream overload propagate to
		// the caller instead of becoming false.
		this.Load(stream, programDefaultDir, commonDir, false, false); // streamを読み込む
		return true; // trueを返す
	}
	public bool Save(string fileName)
	{
		var streamwrite = default(FileStream); // ファイルストリームを宣言
		streamwrite = null; // streamwriteをnullにする
		try { // 例外があるかもしれない処理
			// FileMode.Create truncates an existing file. No catch is present: the finally block
			// only closes the stream, so a failed save throws instead of returning false.
			streamwrite = new FileStream(fileName, FileMode.Create, FileAccess.Write); // ファイルストリームのstreamwriteを新規作成
			this.Save(streamwrite); // 指定したStreamに書き込む
		} finally {
			if ((streamwrite != null)) { // streamwriteがnullでないとき
				streamwrite.Close(); // streamwriteを閉じる
			}
		}
		return true; // trueを返す
	}
	public bool Save(Stream stream)
	{
		// Writes with version 6, the highest number ConvertData compares against. Data saved here
		// therefore matches none of its version-below steps.
		var st = new DesignSymbolWriter(stream, 6u); // デザインシンボルライターのインスタンスを指定したStreamとバージョン6で作成
		// One flat list, built folder by folder in table enumeration order, with each folder's
		// items in their own order.
		List<DesignSymbolItem> wkItems = (from DesignSymbolFolder folder in this // DesignSymbolTable自身の各デザインシンボルのフォルダの中で
												from DesignSymbolItem item in folder // フォルダの各要素について
												select item).ToList(); // 要素をリストに集める
		st.Write(wkItems); // デザインシンボルを書式整形して出力する
		return true; // trueを返す
	}

	// ファイルのバージョンを取得する
	public static int GetFileVersion(Stream stream)
	{
		// Runs a full Read of the stream only to obtain the version.
		var st = new DesignSymbolReader(stream); // DesignSymbolReaderのインスタンスを生成
		st.Read(); // 入力する
		return (int)st.Version; // ファイルバージョン取得して返す
	}
	public static int GetFileVersion(string fileName)
	{
		var streamread = default(FileStream); // ファイルストリームを宣言
		// -1 is returned when the file cannot be opened or read.
		int result = -1; // intの戻り値をresultに-1で宣言
		streamread = null; // streamreadをnullにする
		try { // 例外があるかもしれない処理
			streamread = new FileStream(fileName, FileMode.Open, FileAccess.Read); // ファイルストリームのstreamreadのインスタンスを指定したファイル名・アクセス権で作成
			result = DesignSymbolTable.GetFileVersion(streamread); // ファイルバージョンを取得してresultに設定する
			streamread.Close(); // 閉じる
		} catch (Exception) { // 例外があったとき
			if ((streamread != null)) { // streamreadがnullでないとき
				streamread.Close(); // streamreadを閉じる
			}
			result = -1; // resultを-1に設定する
		}
		return result; // 情報を返す
	}

	// 読み込む
	public void Read(DictionaryReader reader, string key)
	{
		// Releases the images of the current items before their folders are discarded by Clear.
		DeleteImage(); // 保持している画像をすべて破棄
		folders.Clear(); // キャッシュをクリアする
		DesignSymbolFolder folder; // デザインシンボルのフォルダ
		int folderCount; // フォルダの数
		int i; // カウンタ
		folderCount = 0; // ローカル変数を初期化
		// Keys are built by concatenation, matching Write. With key "S.", the count is read from
		// "S.Count" and folder i from the prefixes "S.0.", "S.1." and so on. A count of 0 or less
		// leaves the table empty.
		reader.ReadInt32(key + "Count", ref folderCount); // key＋"Count"でfolderCountに読み込む
		i = 0; // カウンタを初期化
		if ((0 < folderCount)) { // フォルダの数が0より大きいとき
			do { // 以下を繰り返す（はじめに処理を実行してから判定を行い、繰り返す）
				folder = new DesignSymbolFolder(); // デザインシンボルのフォルダを新規作成
				folder.Read(reader, key + i + "."); // key＋i＋「.」のキーでデータを読み込む
				// A folder with no ID is skipped but still uses up its index. A later folder with
				// the same ID replaces the earlier one.
				if ((folder.FolderFullID != null && folder.FolderFullID != string.Empty)) { // フルIDがnullかつ空でないとき
					folders[folder.FolderFullID] = folder; // foldersにfolderを格納する
				}
				i = i + 1; // iを+1増やす
			} while (i < folderCount);
		}
	}

	// 書き込む
	public void Write(DictionaryWriter writer, string key)
	{
		int i; // カウンタ
		string folderID;
		int folderCount; // フォルダの数
		folderCount = this.folders.Count; // ローカル変数を初期化
		// Writes indices 0..Count-1 without gaps, in key enumeration order, which is the layout
		// Read walks.
		writer.WriteInt32(key + "Count", folderCount); // key+"Count"でフォルダの数の情報を書き込む
		i = 0; // カウンタを初期化
		foreach (string key1 in folders.Keys) // フォルダのキーの列挙子で繰り返し処理
		{
			folderID = key1;
			folders[folderID].Write(writer, key + i + "."); // key＋フォルダ番号＋「.」のキーで書き込む
			i = i + 1; // カウンタを1増やす
		}
	}

	// 使われていない図例ファイルを削除する
	public static bool DeleteUnnecessarySheetFile(string userSymbolPath, string lpElectricUserPath, StringCollection deleteSheetNames, ref string message, HashSet<string> usedSheetIDs, params DesignSymbolTable[] symbolTables)
	{
		DesignSymbolItem item; // 項目
		string fileName; // ファイル名
		HashSet<string> sheetIDs = new HashSet<string>(); // 使われているシートID
		string sheetID; // シートID
		List<string> files; // ファイル名の列挙体
		bool result = true; // 戻り値
		// システムで使われているシートID
		if (usedSheetIDs != null)
		{
			// Starts from the caller's set of sheet IDs in use. If that set is null, only the
			// references from the tables count.
			sheetIDs.UnionWith(usedSheetIDs);
		}
		// Null tables in the params array are skipped. Each item adds the SheetID of its non-empty
		// RefSymbolID and of its non-empty RefPartsID.
		foreach (var table in symbolTables)
		{
			if (table != null)
			{
				foreach (var folder in table.folders.Values)
				{
					foreach (DesignSymbolItem item1 in folder) // 各項目について
					{
						item = default(DesignSymbolItem);
						item = item1;
						// 項目が参照しているシートIDを取得
						if (item.RefSymbolID != null && !item.RefSymbolID.IsEmpty())
						{
							sheetIDs.Add(item.RefSymbolID.SheetID);
						}
						if (item.RefPartsID != null && !item.RefPartsID.IsEmpty())
						{
							sheetIDs.Add(item.RefPartsID.SheetID);
						}
					}
				}
			}
		}
		// 不要なファイルを削除する
		try
		{
			// Collects *.PartsSheet files from both folders. A folder that does not exist adds
			// nothing, and lpElectricUserPath may be null.
			files = new List<string>(); // 図例ファイルを格納する列挙体を宣言
			if (Directory.Exists(userSymbolPath)) // ユーザーシンボルのフォルダが存在しているとき
			{
				files.AddRange(Directory.GetFiles(userSymbolPath, "*.PartsSheet")); // フォルダ内の図例ファイルを列挙体に追加
			}
			if (lpElectricUserPath != null && Directory.Exists(lpElectricUserPath)) // LP(電気)のユーザーフォルダが存在しているとき
			{
				files.AddRange(Directory.GetFiles(lpElectricUserPath, "*.PartsSheet")); // フォルダ内の図例ファイルを列挙体に追加
			}
			foreach (var file in files)
			{
				fileName = file;
				// The file name without extension serves as the sheet ID. It is matched with the
				// HashSet's default comparer, which is ordinal and case-sensitive.
				sheetID = Path.GetFileNameWithoutExtension(fileName); // 図例ファイルのファイル名（拡張子無し）を取得
				// 「folder_」のファイルは削除しない
				if (sheetID.StartsWith("folder_"))
				{
					continue;
				}
				// 使われているシートIDの図例ファイルは削除しない
				if (sheetIDs.Contains(sheetID))
				{
					continue;
				}
				// The name is recorded before the delete is attempted, so deleteSheetNames also
				// lists sheets whose file could not be removed.
				deleteSheetNames.Add(sheetID); // 削除するシート名を記録する
				try
				{
					// 削除
					File.Delete(fileName);
					message += string.Format("已删除用户图例文件({0})。\n", fileName);
				}
				catch (Exception ex)
				{
					// A failed delete is appended to the message and makes the result false. The
					// loop still goes on with the remaining files.
					message += string.Format("用户图例文件({0})删除失败。({1})\n", fileName, ex.Message);
					result = false;
				}
			}
		}
		catch (Exception ex)
		{
			// A failure while listing files replaces the message built so far instead of appending
			// to it, and returns false at once.
			message = string.Format("获取用户图例文件夹内的文件名失败。({0})", ex.Message);
			return false;
		}
		return result;
	}
	// すべての画像を破棄する
	public void DeleteImage()
	{
		DesignSymbolFolder folder;
		// An empty table has no images to release.
		if (this.folders == null || this.folders.Count == 0)
		{
			return;
		}
		// Each folder releases its own items' images. The folders and items stay in the table.
		foreach (var folder1 in this.folders.Values) // 各フォルダについて
		{
			folder = default(DesignSymbolFolder);
			folder = folder1;
			folder.DeleteImage(); // フォルダ内の各項目の画像を破棄
		}
	}
	// 2015年分の項目を追加する
	public void Add2015Item(DesignSymbolTable source)
	{
		DesignSymbolFolder sourceFolder;
		DesignSymbolItem wkItem;
		DesignSymbolFolder wkFolder;
		DesignSymbolItem wkItemBlindPlate;
		DesignSymbolItem wkItemMetalMesh;
		DesignSymbolItem wkItemCanvasDuct;
		DesignSymbolItem wkItemPipeSleeve;
		DesignSymbolItem wkItemFlange;
		DesignSymbolItem wkItemFlangePlug;
		string folderPath1;
		string folderPath1P;
		// Keys are joined from literal parts, so source must hold folders under exactly these
		// keys.
		folderPath1 = "GUID\\" + "2-07-02-01-001\\" + "100"; // 2-07-02-01-001\100
		// On a miss, TryGetValue sets sourceFolder to null, and the check below relies on that.
		source.folders.TryGetValue(folderPath1, out sourceFolder);
		if (sourceFolder != default(DesignSymbolFolder))
		{
			// The items found are added as the same objects, not copies, so source and this table
			// then share them. Add files each one under its own FolderFullID.
			wkItemFlange = sourceFolder[sourceFolder.IndexOf("法兰")];
			if (wkItemFlange != null)
			    this.Add(wkItemFlange);
			wkItemFlangePlug = sourceFolder[sourceFolder.IndexOf("法兰堵")];
			if (wkItemFlangePlug != null)
			    this.Add(wkItemFlangePlug);
			wkItemPipeSleeve = sourceFolder[sourceFolder.IndexOf("管套")];
			if (wkItemPipeSleeve != null)
			    this.Add(wkItemPipeSleeve);
		}
		var s = "GUID\\" + "2-07-02-03-003\\" + "100";
		// sourceFolder is reused here. TryGetValue overwrites it, so a hit from the previous
		// lookup cannot carry over.
		source.folders.TryGetValue(s, out sourceFolder);
		if (sourceFolder != default(DesignSymbolFolder))
		{
			wkItemCanvasDuct = sourceFolder[sourceFolder.IndexOf("帆布风管")];
			if (wkItemCanvasDuct != null)
			    this.Add(wkItemCanvasDuct);
			wkItemBlindPlate = sourceFolder[sourceFolder.IndexOf("盲板")];
			if (wkItemBlindPlate != null)
			    this.Add(wkItemBlindPlate);
			wkItemMetalMesh = sourceFolder[sourceFolder.IndexOf("金属网")];
			if (wkItemMetalMesh != null)
			    this.Add(wkItemMetalMesh);
		}
		folderPath1P = "GUID\\" + "2-07-02-02-002\\" + "100";
		source.folders.TryGetValue(folderPath1P, out wkFolder);
		if (wkFolder != default(DesignSymbolFolder))
		{
			wkItem = wkFolder[wkFolder.IndexOf("墙面清扫口")];
			if (wkItem != null)
			     this.Add(wkItem);
		}
	}

	// LPキーを取得する
	public HashSet<string> GetLpKeys()
    {
		DesignSymbolItem item;
		// Collects each distinct non-empty Lp_Key across all folders. Items whose key is null or
		// empty are skipped.
		HashSet<string> wkLpKeys = new HashSet<string>(); // LPキー
		foreach (var folder1 in this.folders.Values) // 各フォルダについて
        {
			foreach (DesignSymbolItem item1 in folder1) // 各項目を取得して
            {
				item = default(DesignSymbolItem);
				item = item1;
				if (string.IsNullOrEmpty(item.Lp_Key))
				{
					continue;
				}
				if (!wkLpKeys.Contains(item.Lp_Key))
                {
					wkLpKeys.Add(item.Lp_Key);
                }
            }
        }
		return wkLpKeys;
    }

	//--------------------------------------------------------------------------
	// [ 内部利用メソッド ]
	//--------------------------------------------------------------------------
	// データを変換する
	private void ConvertData(int version, string programDefaultDir, string commonDir, bool isSymbolConvert, bool isSymbolElConvert)
	{
		// The blocks below form a cascade. Each one runs when version is below its number: version
		// 2 runs the steps for <3, <4, <5 and <6 in that order, while version 6 or higher runs
		// none.
		PartsID orgSymbolID;
		Dictionary<string, PartsID> symbolIDs;
		DesignSymbolItem item;
		bool convert;
		// バージョン1より前：参照部品IDを変更する
		if (version < 1) // バージョンが0以下の時
		{
			// Only items whose RefPartsID compares equal with == to this ID get the replacement
			// part ID.
			orgSymbolID = new PartsID("GUID\\2-01-01-01-015\\128\\50×50"); // "GUID\\2-01-01-01-015\\128\\50×50"をorgSymbolIDに設定する
			foreach (DesignSymbolFolder folder in this) // 各フォルダについて
			{
				foreach (DesignSymbolItem item1 in folder) // フォルダ内の各項目について
				{
					item = default(DesignSymbolItem);
					item = item1;
					if (item.RefPartsID == orgSymbolID) // 項目の参照部品IDがorgSymbolIDと同じ場合
					{
						item.RefPartsID = new PartsID("GUID\\2-01-99-02-001\\100\\50×50"); // "GUID\\2-01-99-02-001\\100\\50×50"をitem.RefPartsIDに設定する
					}
				}
			}
		}

		// バージョン2より前：分電盤・電灯動力盤の参照図例IDを変更する
		// 変換した場合は、ユーザフォルダの「2-07-05-01-007.PartsSheet」と「2-07-05-01-507.PartsSheet」を上書きする。
		if (version < 2)
		{
			// Maps old symbol IDs to new ones, keyed by the old ID's FullID string. A remap needs
			// an exact string match.
			symbolIDs = new Dictionary<string, PartsID>(); // 変換前の図例IDと変換後の図例IDの対応表
			symbolIDs["GUID\\2-07-05-01-007\\100\\分電盤"] = new PartsID("GUID\\2-07-05-01-007\\100\\分電盤10"); // 部品IDのkeyの値を追加する
			symbolIDs["GUID\\2-07-05-01-007\\100\\電灯動力盤"] = new PartsID("GUID\\2-07-05-01-007\\100\\電灯動力盤10");
			symbolIDs["GUID\\2-07-05-01-007\\100\\分電盤 防災電源回路用"] = new PartsID("GUID\\2-07-05-01-007\\100\\分電盤 防災電源回路用10");
			symbolIDs["GUID\\2-07-05-01-007\\100\\電灯動力盤 防災電源回路用"] = new PartsID("GUID\\2-07-05-01-007\\100\\電灯動力盤 防災電源回路用10");
			symbolIDs["GUID\\2-07-05-01-507\\100\\分電盤"] = new PartsID("GUID\\2-07-05-01-507\\100\\分電盤10");
			symbolIDs["GUID\\2-07-05-01-507\\100\\電灯動力盤"] = new PartsID("GUID\\2-07-05-01-507\\100\\電灯動力盤10");
			symbolIDs["GUID\\2-07-05-01-507\\100\\分電盤 防災電源回路用"] = new PartsID("GUID\\2-07-05-01-507\\100\\分電盤 防災電源回路用10");
			symbolIDs["GUID\\2-07-05-01-507\\100\\電灯動力盤 防災電源回路用"] = new PartsID("GUID\\2-07-05-01-507\\100\\電灯動力盤 防災電源回路用10");

			convert = false; // 変換の変数にfalseを設定
			foreach (DesignSymbolFolder folder in this)
			{
				foreach (DesignSymbolItem item1 in folder) // フォルダの項目について
				{
					item = default(DesignSymbolItem);
					item = item1;
					if (item.RefSymbolID != null && symbolIDs.ContainsKey(item.RefSymbolID.FullID)) // 参照図例IDが変換対象のとき
					{
						item.RefSymbolID = symbolIDs[item.RefSymbolID.FullID]; // 変換後の図例IDをitem.RefSymbolIDに設定する
						// The image held for the old reference is cleared together with the remap.
						item.Image = null; // 画像をnullにする
						convert = true; // convertをtrueにする
					}
				}
			}

			// 変換した場合は、ユーザフォルダの図例シートを上書きする。
			if (convert && !string.IsNullOrEmpty(programDefaultDir) && !string.IsNullOrEmpty(commonDir))
			{
				// Runs only when at least one item was remapped and both directories are given.
				// Paths are joined by plain concatenation, so both directories must end with a
				// separator. Copying overwrites existing files, and copy errors are not caught
				// here.
				File.Copy(programDefaultDir + "SheetsElectricUserSymbol\\2-07-05-01-007.PartsSheet", commonDir + "SheetsElectricUserSymbol\\2-07-05-01-007.PartsSheet", true); // 指定したファイルを上書きしてコピーする
				File.Copy(programDefaultDir + "SheetsElectricUserSymbol\\2-07-05-01-507.PartsSheet", commonDir + "SheetsElectricUserSymbol\\2-07-05-01-507.PartsSheet", true); // 指定したファイルを上書きしてコピーする
			}
		}

		// バージョン3より前：2016年度の図例データ更新
		if (version < 3)
		{
			// An empty directory ends the whole conversion here, so the steps for versions below
			// 4, 5 and 6 are skipped too. Version 0 with null directories, for example, runs only
			// the first two steps.
			if (string.IsNullOrEmpty(programDefaultDir) || string.IsNullOrEmpty(commonDir)) // programDefaultDir、commonDirのどちらかがnullか空の場合
			{
				return; // 以降の変換を行わない
			}
			DesignSymbolConvertData2016(programDefaultDir, commonDir, isSymbolConvert, isSymbolElConvert); // 2016年度に向けた図例データの更新をする
		}

		// バージョン4より前：照明器具記号の差し替え、追加
		if (version < 4)
		{
			// This step has no directory check. It runs only when isSymbolElConvert is set.
			if (isSymbolElConvert)
			{
				ElDesignSymbolConvertData2017(programDefaultDir, commonDir); // 2017年度に向けた図例データの更新をする
			}
		}

		// バージョン5より前：2018年度の図例データ更新
		if (version < 5)
		{
			DesignSymbolConvertData2018(programDefaultDir, commonDir, isSymbolConvert, isSymbolElConvert); // 2018年度に向けた図例データの更新をする
		}
		// バージョン6より前：2021年度の図例データ更新
		if (version < 6)
		{
			// The last two steps check the directories and flags themselves.
			DesignSymbolConvertData2021(programDefaultDir, commonDir, isSymbolConvert, isSymbolElConvert); // 2021年度に向けた図例データの更新をする
		}
	}

	// 2016年度に向けた図例データの更新をする
	private void DesignSymbolConvertData2016(string programDefaultDir, string commonDir, bool isSymbolConvert, bool isSymbolElConvert)
	{
		// デフォルトの図例データ
		DesignSymbolTable newDesignSymbolTable;
		DesignSymbolTable wkElectricDesignSymbolTable; // 電気の図例データ
		DesignSymbolFolder wkFolder = null; // フォルダ
		DesignSymbolFolder currentFolder = null; // 現在の図例フォルダ
		DesignSymbolFolder folder; // デフォルトの図例フォルダ
		DesignSymbolItem wkItem; // 項目
		DesignSymbolItem varItem; // デフォルトの項目
		DesignSymbolItem wkItem2; // 現在の項目
		StringCollection replaceList;
		string[] symbols;
		string[] symbols3;
		string[] SymbolIDs;
		string[] SymbolIDs2;
		List<string> lockedDesignSymbol;
		string tempElectricDesignSymbolTableFileName;
		int th1; // 挿入位置
		int tmpIdx;
		int idx1;
		int idx2;
		int i; // カウンタ
		ValleLia.Math.Matrix wkMatrix; // 回転行列

		// Nothing changes unless at least one flag is set. Each flag guards its own block below.
		if (!isSymbolConvert && !isSymbolElConvert) // どちらも変換しないとき
		{
			return;
		}

		// 空調機記号
		if (isSymbolConvert)
		{
			newDesignSymbolTable = new DesignSymbolTable();
			// If this load fails, the default table stays empty, every lookup below misses, and no
			// change is made.
			newDesignSymbolTable.Load(programDefaultDir + "DesignSymbolTable.dat", null, null, false, false);
			// Items to add when missing. Their order in this list sets the order in which they are
			// inserted after the anchor item.
			replaceList = new StringCollection();
			replaceList.Add("弁");
			replaceList.Add("弁(断面)");
			replaceList.Add("玉形弁(断面)");
			replaceList.Add("ボール弁(断面)");
			replaceList.Add("バタフライ弁(断面)");
			replaceList.Add("弁(竪管)");
			replaceList.Add("玉形弁(竪管)");
			replaceList.Add("ボール弁(竪管)");
			replaceList.Add("バタフライ弁(竪管)");
					
			// 図例フォルダIDが含まれていた時wkFolderに設定
			if (newDesignSymbolTable.folders.ContainsKey("GUID\\2-07-02-01-001\\100") == true)
			{
				wkFolder = newDesignSymbolTable.folders["GUID\\2-07-02-01-001\\100"];
			}
			// th1 is the insertion anchor. It holds the index of one fixed item in the current
			// folder, or -1 when that item or the folder is absent.
			th1 = -1;
			if (this.folders.ContainsKey("GUID\\2-07-02-01-001\\100"))
			{
				currentFolder = this.folders["GUID\\2-07-02-01-001\\100"];
				th1 = currentFolder.IndexOf("蝶阀"); // 「蝶阀」の後ろに挿入する
			}
			// 弁の図例をフォルダ内に追加
			// 同じ名前の記号データは名称を入れ替える
			if (wkFolder != null && currentFolder != null)
			{
			    // Runs only when the folder exists in both tables. The mark updates below are
			    // nested inside this check, so they are skipped too when it fails.
			    foreach (string str in replaceList) // 変換するリスト内の各要素について
			    {
			    	// 追加されている図例の項目があるか調査
			    	if (!currentFolder.Contains(str))
			    	{
			    		// 追加されていないため追加
			    		wkItem = wkFolder[wkFolder.IndexOf(str)];
			    		// Inserts the default table's own item object. th1 is advanced before each
			    		// insert, so additions keep list order: with the anchor at 4, the first
			    		// goes to 5 and the next to 6. Without an anchor, the item is filed
			    		// through Add instead.
			    		if (wkItem != default(DesignSymbolItem))
			    		{
			    			if (th1 < 0)
			    			{
			    				this.Add(wkItem); // 図例を追加
			    			}
			    			else
			    			{
			    				th1 = th1 + 1;
			    				currentFolder.Insert(th1, wkItem);
			    			}
			    		}
			    	}
			    	else if (str == "弁" || str == "弁(断面)" || str == "弁(竪管)")
			    	{
			    		// 入れ替える
			    		varItem = wkFolder[wkFolder.IndexOf(str)];
			    		// For the three names that already exist, only ItemName is taken from the
			    		// default item. All other fields are kept.
			    		wkItem2 = currentFolder[currentFolder.IndexOf(str)];
			    		if (varItem != default(DesignSymbolItem) && wkItem2 != default(DesignSymbolItem))
			    		{
			    			// 元の図例の名称を置き換える
			    			wkItem2.ItemName = varItem.ItemName;
			    		}
			    	}
			    }

			    // 弁の図例のマーク位置を更新する
			    if (this.folders.ContainsKey("GUID\\2-07-02-01-001\\100"))
			    {
			        if (newDesignSymbolTable.folders.ContainsKey("GUID\\2-07-02-01-001\\100"))
			        {
			    		// From here on, wkFolder is this table's folder, not the default folder
			    		// used above.
			    		wkFolder = this.folders["GUID\\2-07-02-01-001\\100"];
			    		folder = newDesignSymbolTable.folders["GUID\\2-07-02-01-001\\100"];
			    		for (i = 0;i <= wkFolder.ItemCount - 1;i = i + 1) // 各要素について
			    		{
			    			wkItem = wkFolder[i];
			    			// 弁の図例以外の時
			    			if (wkItem.ItemID != "弁" && wkItem.ItemID != "弁(断面)" && wkItem.ItemID != "弁(竪管)" && wkItem.ItemID != "玉形弁" && wkItem.ItemID != "ボール弁" && wkItem.ItemID != "バタフライ弁")
			    			{
			    				// Among the non-valve items, only this one changes. It takes
			    				// RefPartsID and RotateMatrix from the default item when a match
			    				// is found, and its name is reset even when there is no match.
			    				if (wkItem.ItemID == "ダイアフラム弁")
			    				{
			    					tmpIdx = folder.IndexOf(wkItem.ItemID);
			    					if (tmpIdx >= 0)
			    					{
			    						varItem = folder[tmpIdx];
			    						wkItem.RefPartsID = varItem.RefPartsID;
			    						wkMatrix = varItem.RotateMatrix;
			    						wkItem.RotateMatrix = wkMatrix;
			    					}
			    					wkItem.ItemName = "ダイヤフラム弁";
			    				}
			    			}
			    			else
			    			{
			    				// The six valve items take their mark flag and mark position from
			    				// the default item with the same ID.
			    				tmpIdx = folder.IndexOf(wkItem.ItemID);
			    				if (tmpIdx >= 0)
			    				{
			    					varItem = folder[tmpIdx];
			    					wkItem.AddMark = varItem.AddMark;
			    					wkItem.WidthLocation = varItem.WidthLocation;
			    					wkItem.HeightLocation = varItem.HeightLocation;
			    				}
			    			}
			    		}
			    	}
			    }

			    // 「可変風量ユニット」と「定風量ユニット」以外の図例のマーク位置を更新する
			    if (this.folders.ContainsKey("GUID\\2-07-02-03-001\\100"))
			    {
			        if (newDesignSymbolTable.folders.ContainsKey("GUID\\2-07-02-03-001\\100"))
			        {
			    		wkFolder = this.folders["GUID\\2-07-02-03-001\\100"];
			    		folder = newDesignSymbolTable.folders["GUID\\2-07-02-03-001\\100"];
			    		for (var k = 0; k < wkFolder.ItemCount; k++)
			    		{
			    			wkItem = wkFolder[k];
			    			// Every item except the two named units takes its mark and mark
			    			// position from the matching default item. Items without a match are
			    			// left alone.
			    			if (wkItem.ItemID != "可変風量ユニット" && wkItem.ItemID != "定風量ユニット")
			    			{
			    				tmpIdx = folder.IndexOf(wkItem.ItemID);
			    				if (tmpIdx >= 0)
			    				{
			    					varItem = folder[tmpIdx];
			    					wkItem.AddMark = varItem.AddMark;
			    					wkItem.WidthLocation = varItem.WidthLocation;
			    					wkItem.HeightLocation = varItem.HeightLocation;
			    				}
			    			}
			    		}
			    	}
			    }

			    // 「吹出口」と「吸込口」の図例のマーク情報を更新する
			    symbols = new string[] { "吹出口(角)", "吹出口(角)2", "吹出口(丸)", "吹出口(丸)2", "ブリーズライン", "カームライン", "吹出口(断面)", "吹出口2(断面)", "吹出口3(断面)", "吹出口断面4", "吹出口断面5", "吸込口(角)", "吸込口(丸)", "ブリーズライン2", "カームライン2", "吸込口(断面)", "吸込口2(断面)", "吸込口3(断面)", "ノズル", "パンカルーバー", "ベントキャップ" };
			    // Each listed name is looked up in both folders separately, and a name absent from
			    // either side is skipped. Only the marker fields are copied.
			    if (this.folders.ContainsKey("GUID\\2-07-02-03-002\\100"))
			    {
			        if (newDesignSymbolTable.folders.ContainsKey("GUID\\2-07-02-03-002\\100"))
			        {
			    		// 図例フォルダ取得
			    		wkFolder = this.folders["GUID\\2-07-02-03-002\\100"];
			    		folder = newDesignSymbolTable.folders["GUID\\2-07-02-03-002\\100"];
			    		for (i = 0;i <= symbols.Length - 1;i = i + 1) // 各要素について
			    		{
			    			// マークを変更した図例を検索
			    			idx1 = wkFolder.IndexOf(symbols[i]);
			    			idx2 = folder.IndexOf(symbols[i]);
			    			if (idx1 >= 0 && idx2 >= 0)
			    			{
			    				wkItem = wkFolder[idx1];
			    				varItem = folder[idx2];
			    				// マークの情報をコピーする
			    				wkItem.IsDiffuserMark = varItem.IsDiffuserMark;
			    				wkItem.Direction = varItem.Direction;
			    				wkItem.MarkSize = varItem.MarkSize;
			    				wkItem.DrawMark = varItem.DrawMark;
			    				wkItem.Separation = varItem.Separation;
			    				wkItem.LineThickness = varItem.LineThickness;
			    				wkItem.IsDiffuserWithBox = varItem.IsDiffuserWithBox;
			    			}
			    		}
			    	}
			    }
			}
		}
					
		// 電気の図例を変換するとき
		if (isSymbolElConvert)
		{
			// The default electric symbols come from programDefaultDir. If this load fails, the
			// table stays empty and the helpers below change nothing.
			wkElectricDesignSymbolTable = new DesignSymbolTable(); // 電気の図例データ用の列挙体を作成
			tempElectricDesignSymbolTableFileName = programDefaultDir + "ElectricDesignSymbolTable.dat"; // 電気の図例データのファイル名を作成
			wkElectricDesignSymbolTable.Load(tempElectricDesignSymbolTableFileName, null, null, false, false); // 図例を読み込む

			SymbolIDs = new string[] { "GUID\\2-07-04-01-005\\100", "GUID\\2-07-04-01-012\\100", "GUID\\2-07-04-01-015\\100", "GUID\\2-07-04-01-016\\100" }; // 図例IDの配列を作成
			for (i = 0; i < SymbolIDs.Length; i++)
			{
				// Fills in reference parts only where the current item lacks a real one.
				this.OverwriteRefParts(SymbolIDs[i], wkElectricDesignSymbolTable);
			}
			// Overwrites reference symbols outright, for this one folder only.
			this.OverwriteRefSymbols("GUID\\2-07-04-01-005\\100", wkElectricDesignSymbolTable);

			SymbolIDs2 = new string[] { "GUID\\2-07-04-01-001\\100", "GUID\\2-07-04-01-026\\100", "GUID\\2-07-04-01-027\\100" }; // 図例IDの配列を作成
			symbols3 = new string[] { "プルボックス", "プルボックス（大）", "ジョイントボックス", "ジョイントボックス（天井付）", "ジョイントボックス（壁付）", "ジョイントボックス（床付，ボックス付）", "ジョイントボックス（床付，ボックス無）", "ＶＶＦ用ジョイントボックス", "ＶＶＦ用ジョイントボックス（二重床内）", "ユニットケ－ブル用ジョイントボックス", "丸形露出ボックス", "ライティングダクト用フィードインボックス", "受電点" }; // 名称の配列を作成
			// Only the first folder is filtered by the name list. symbols3 is set to null after
			// it, so the other two folders receive every missing item from the default data.
			for (i = 0; i < SymbolIDs2.Length; i++)
			{
				this.AddNewItems(SymbolIDs2[i], wkElectricDesignSymbolTable, symbols3);
				symbols3 = null;
			}
					
			// 配線と一緒に移動させる図例
			symbols = new string[] { "接地端子", "接地センタ", "接地極" }; // 名称の配列を作成
			// Items in this folder with one of these IDs get MoveWithWire set. The flag is only
			// ever set here, never cleared.
			lockedDesignSymbol = new List<string>(symbols);
			// 該当図例の図例フォルダ取得
			if (this.folders.ContainsKey("GUID\\2-07-04-01-001\\100") == true)
			{
				wkFolder = this.folders["GUID\\2-07-04-01-001\\100"];
				for (i = 0; i <= wkFolder.ItemCount - 1; i++)
				{
					wkItem = wkFolder[i];
					if (lockedDesignSymbol.Contains(wkItem.ItemID))
					{
						wkItem.MoveWithWire = true;
					}
				}
			}
		}
	}

	// 2017年度に向けた図例データの更新をする
	private void ElDesignSymbolConvertData2017(string programDefaultDir, string commonDir)
	{
		// Maps the original folder of an item's reference symbol to its replacement folder.
		Dictionary<string, string> SymbolIDs = new Dictionary<string, string>();
		SymbolIDs.Add("GUID\\2-07-05-01-009\\100", "GUID\\2-07-05-01-028\\100");
		SymbolIDs.Add("GUID\\2-07-05-01-016\\100", "GUID\\2-07-05-01-029\\100");
		foreach (DesignSymbolFolder folder in this)
		{
			foreach (DesignSymbolItem item in folder) // フォルダの項目について
			{
				// 参照図例の元のフォルダIDを取得
				var orgRefSymbolPathName = item.RefSymbolID?.FolderFullID_Original;
				// Items without a reference symbol give null and are skipped, as are items whose
				// folder is not in the map.
				if (orgRefSymbolPathName == null || !SymbolIDs.ContainsKey(orgRefSymbolPathName))
				{
					continue;
				}

				// 新しいフォルダIDで部品のIDを作成し、言語に合わせる
				PartsID newRefPartsID = new PartsID(string.Format("{0}\\{1}", SymbolIDs[orgRefSymbolPathName], item.RefSymbolID.ItemID));
				item.RefSymbolID = newRefPartsID.GetPartsIDByLanguage();
			}
		}
		
		// 電気の図例データを読み込む
		DesignSymbolTable wkElectricDesignSymbolTable = new DesignSymbolTable(); // 電気の図例データ用の列挙体を作成
		var tempElectricDesignSymbolTableFileName = programDefaultDir + "ElectricDesignSymbolTable.dat"; // 電気の図例データのファイル名を作成
		// Loaded from programDefaultDir with no directory check, and the result of Load is
		// ignored.
		wkElectricDesignSymbolTable.Load(tempElectricDesignSymbolTableFileName, null, null, false, false); // 図例を読み込む
		Dictionary<string, string[]> SymbolIDs2 = new Dictionary<string, string[]>(); // 追加する照明器具記号の、図例IDと図例名の辞書を作る
		string[] symbols1 = { "ＬＥＤ灯 ダウンライト450lm", "ＬＥＤ灯 ダウンライト950lm", "ＬＥＤ灯 ダウンライト1400lm", "ＬＥＤ灯 ダウンライト1900lm", "ＬＥＤ灯 ダウンライト3300lm", "ＬＥＤ灯 ダウンライト5000lm", "ＬＥＤ灯 ダウンライト6800lm", "ＬＥＤ灯 ダウンライト8600lm", "ＬＥＤ天井灯(直付)2350lm", "ＬＥＤ天井灯(直付)3150lm", "ＬＥＤ天井灯(直付)3200lm", "ＬＥＤ天井灯(直付)4750lm", "ＬＥＤ天井灯(直付)4900lm", "ＬＥＤ天井灯(直付)5600lm", "ＬＥＤ天井灯(直付)6600lm", "ＬＥＤ天井灯(直付)6800lm", "ＬＥＤ天井灯(埋込)2250lm", "ＬＥＤ天井灯(埋込)3100lm", "ＬＥＤ天井灯(埋込)4750lm", "ＬＥＤ天井灯(埋込)6300lm", "ＬＥＤ天井灯(埋込)6600lm", "ＬＥＤ天井灯(埋込)12000lm", "ＬＥＤ天井灯(埋込)18000lm", "ＬＥＤ天井灯(直付)2350lm(ボックス無)", "ＬＥＤ天井灯(直付)3150lm(ボックス無)", "ＬＥＤ天井灯(直付)3200lm(ボックス無)", "ＬＥＤ天井灯(直付)4750lm(ボックス無)", "ＬＥＤ天井灯(直付)4900lm(ボックス無)", "ＬＥＤ天井灯(直付)5600lm(ボックス無)", "ＬＥＤ天井灯(直付)6600lm(ボックス無)", "ＬＥＤ天井灯(直付)6800lm(ボックス無)", "ＬＥＤ天井灯(埋込)2250lm(ボックス無)", "ＬＥＤ天井灯(埋込)3100lm(ボックス無)", "ＬＥＤ天井灯(埋込)4750lm(ボックス無)", "ＬＥＤ天井灯(埋込)6300lm(ボックス無)", "ＬＥＤ天井灯(埋込)6600lm(ボックス無)", "ＬＥＤ天井灯(埋込)12000lm(ボックス無)", "ＬＥＤ天井灯(埋込)18000lm(ボックス無)" };
		SymbolIDs2.Add("GUID\\2-07-04-01-002\\100", symbols1);
		string[] symbols2 = { "ＬＥＤ天井灯(直付)2350lm", "ＬＥＤ天井灯(直付)3150lm", "ＬＥＤ天井灯(直付)3200lm", "ＬＥＤ天井灯(直付)4750lm", "ＬＥＤ天井灯(直付)4900lm", "ＬＥＤ天井灯(直付)5600lm", "ＬＥＤ天井灯(直付)6600lm", "ＬＥＤ天井灯(直付)6800lm", "ＬＥＤ天井灯(埋込)2250lm", "ＬＥＤ天井灯(埋込)3100lm", "ＬＥＤ天井灯(埋込)4750lm", "ＬＥＤ天井灯(埋込)6300lm", "ＬＥＤ天井灯(埋込)6600lm", "ＬＥＤ天井灯(直付)2350lm(ボックス無)", "ＬＥＤ天井灯(直付)3150lm(ボックス無)", "ＬＥＤ天井灯(直付)3200lm(ボックス無)", "ＬＥＤ天井灯(直付)4750lm(ボックス無)", "ＬＥＤ天井灯(直付)4900lm(ボックス無)", "ＬＥＤ天井灯(直付)5600lm(ボックス無)", "ＬＥＤ天井灯(直付)6600lm(ボックス無)", "ＬＥＤ天井灯(直付)6800lm(ボックス無)", "ＬＥＤ天井灯(埋込)2250lm(ボックス無)", "ＬＥＤ天井灯(埋込)3100lm(ボックス無)", "ＬＥＤ天井灯(埋込)4750lm(ボックス無)", "ＬＥＤ天井灯(埋込)6300lm(ボックス無)", "ＬＥＤ天井灯(埋込)6600lm(ボックス無)" };
		SymbolIDs2.Add("GUID\\2-07-04-01-502\\100", symbols2);
		foreach (var folderPath in SymbolIDs2.Keys)
		{
			// The folder key is passed through GetPartsIDByLanguage. AddNewItems then uses that
			// same key to look up both the default table and this one.
			var folPath = new PartsID(folderPath).GetPartsIDByLanguage().FolderFullID; // フォルダIDを言語に合わせる
			AddNewItems(folPath, wkElectricDesignSymbolTable, SymbolIDs2[folderPath]);
		}
	}

	// 2018年度に向けた図例データの更新をする
	private void DesignSymbolConvertData2018(string programDefaultDir, string commonDir, bool isSymbolConvert, bool isSymbolElConvert)
	{
		// Requires both directories and the electric flag.
		if (!(string.IsNullOrEmpty(programDefaultDir) || string.IsNullOrEmpty(commonDir))) // programDefaultDir、commonDirがどちらも指定されている場合
		{
			// 電気の図例を変換する場合
			if (isSymbolElConvert)
			{
				// デフォルトの図例データ
				DesignSymbolTable newDesignSymbolTable = new DesignSymbolTable();
				var tempElectricDesignSymbolTableFileName = programDefaultDir + "ElectricDesignSymbolTable.dat"; // 電気の図例データのファイル名を作成
				newDesignSymbolTable.Load(tempElectricDesignSymbolTableFileName, null, null, false, false); // 図例を読み込む

				// Adds one item right after a named item, without overwritePriority. No
				// existing-item check is made, so each call inserts a fresh copy.
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-001\\100", "プルボックス（防水形）", "プルボックス（大）");
			}
		}
	}

	// 2021年度に向けた図例データの更新をする
	private void DesignSymbolConvertData2021(string programDefaultDir, string commonDir, bool isSymbolConvert, bool isSymbolElConvert)
	{
		if (!string.IsNullOrEmpty(programDefaultDir) && !string.IsNullOrEmpty(commonDir)) // programDefaultDir、commonDirがどちらも指定されている場合
		{
			// 電気の図例を変換する場合
			if (isSymbolElConvert)
			{
				// デフォルトの図例データ
				DesignSymbolTable newDesignSymbolTable = new DesignSymbolTable();
				var tempElectricDesignSymbolTableFileName = programDefaultDir + "ElectricDesignSymbolTable.dat"; // 電気の図例データのファイル名を作成
				// The image-copy calls below only refresh the images of items already present. The
				// AddFrom calls pass overwritePriority true, so they update an existing item in
				// place or append a copy.
				newDesignSymbolTable.Load(tempElectricDesignSymbolTableFileName, null, null, false, false); // 図例を読み込む

				// 参照図例は「2-07-05-01-014\100\ループコイル」
				this.AddFromImageCopy2021(newDesignSymbolTable, "GUID\\2-07-04-01-014\\100", "ループコイル", new PartsID("GUID\\2-07-05-01-014\\100\\ループコイル"));
				// 参照図例は「2-07-05-01-015\100\定温式スポット型感知器(防水形・アナログ式)」
				this.AddFromImageCopy2021(newDesignSymbolTable, "GUID\\2-07-04-01-015\\100", "定温式スポット型感知器(防水形・アナログ式)", new PartsID("GUID\\2-07-05-01-015\\100\\定温式スポット型感知器(防水形・アナログ式)"));
				// 参照図例は「2-07-05-01-015\100\定温式スポット型感知器(埋込形・防水形・遠隔試験機能付)」
				this.AddFromImageCopy2021(newDesignSymbolTable, "GUID\\2-07-04-01-015\\100", "定温式スポット型感知器(埋込形・防水形・遠隔試験機能付)", new PartsID("GUID\\2-07-05-01-015\\100\\定温式スポット型感知器(埋込形・防水形・遠隔試験機能付)"));
				// An empty beforeItemID means the copy is appended at the end when the item is
				// absent.
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-508\\100", "プルボックス", "", true);

				// 2-07-04-01-034\100 ここから
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-034\\100", "電動機", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-034\\100", "ポンプ", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-034\\100", "ファン", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-034\\100", "コンデンサ", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-034\\100", "電熱器", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-034\\100", "換気扇", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-034\\100", "換気扇（天井付き）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-034\\100", "ルームエアコン", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-034\\100", "エアハンドリングユニット", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-034\\100", "ファンコイルユニット", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-034\\100", "パッケージ型空調機", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-034\\100", "全熱交換機", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-034\\100", "電磁弁", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-034\\100", "電動弁", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-034\\100", "小形変圧器", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-034\\100", "整流装置", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-034\\100", "蓄電池", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-034\\100", "発電機", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-034\\100", "動力記号", "", true);

				// 2-07-04-01-035\100 ここから
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ａ）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｂ）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｃ）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｃ）（壁付）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｃ）（床付）（ボックス有）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｃ）（床付）（ボックス無）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｃ）（二重床用）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｄ）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｄ）（壁付）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｄ）（床付）（ボックス有）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｄ）（床付）（ボックス無）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｄ）（二重床用）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｅ）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｅ）（壁付）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｅ）（床付）（ボックス有）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｅ）（床付）（ボックス無）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｅ）（二重床用）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｆ）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｆ）（壁付）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｆ）（床付）（ボックス有）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｆ）（床付）（ボックス無）", "", true);
				this.AddFrom(newDesignSymbolTable, "GUID\\2-07-04-01-035\\100", "記号（Ｆ）（二重床用）", "", true);
			}
		}
	}

	// 既存の項目の参照部品を上書き
	private void OverwriteRefParts(string folderID, DesignSymbolTable newDesignSymbolTable)
	{
		DesignSymbolFolder wkFolder; // フォルダ
		DesignSymbolItem item = default(DesignSymbolItem); // 項目
		DesignSymbolItem wkItem; // 項目
		ValleLia.Math.Matrix wkMatrix; // 回転行列
		int idx; // インデックス
		int i; // カウンタ
		int i1; // カウンタ
		// The call does nothing if the folder is missing from either table. For each default item,
		// the first current item with the same ItemID is found by a linear scan.
		if (newDesignSymbolTable.folders.ContainsKey(folderID)) // 新規の図例データがフォルダIDを持つとき
		{
			DesignSymbolFolder folder = newDesignSymbolTable.folders[folderID]; // 新規図例データのフォルダIDの項目を取得
			if (this.folders.ContainsKey(folderID))
			{
				wkFolder = this.folders[folderID];
				for (i = 0; i <= folder.ItemCount - 1; i++)
				{
					wkItem = folder[i];
					idx = -1;
					for (i1 = 0; i1 <= wkFolder.ItemCount - 1; i1++)
					{
						item = wkFolder[i1];
						if (wkItem.ItemID == item.ItemID) // 図例の項目IDが等しいとき
						{
							idx = i1;
							break;
						}
					}
					// 項目IDが等しいデータが見つかったとき
					if ((idx >= 0))
					{
						// Replaces only when the default has a real part and the current item has
						// none or a dummy. Items that already hold a real part ID keep it.
						if (wkItem.RefPartsID != default(PartsID) && !wkItem.RefPartsID.IsDummy()) // 新項目の部品IDがDummyでない時
						{
							item = wkFolder[idx]; // wkFolder内の要素について
							if (item.RefPartsID == default(PartsID) || item.RefPartsID.IsDummy()) // 部品IDがnullかまたはDummyの時
							{
								if (wkItem.RefPartsID != default(PartsID)) // 新項目の部品IDがある時
								{
									// The part ID and Parameters are stored as clones, so the two
									// tables do not share them. RotateMatrix is assigned directly.
									item.RefPartsID = (PartsID)wkItem.RefPartsID.Clone(); // 現項目の部品IDに新項目の部品IDのコピーを設定する
								}
								else
								{
									item.RefPartsID = default(PartsID); // 現項目の部品IDをnullに設定する
								}
								if (wkItem.Parameters != null) // 新項目のパラメータがあるとき
								{
									item.Parameters = wkItem.Parameters.Clone(); // 現項目のパラメータに新項目のパラメータのコピーを設定する
								}
								else
								{
									item.Parameters = null; // 現項目のパラメータをnullに設定する
								}
								wkMatrix = wkItem.RotateMatrix; // wkMatrixに回転行列を格納する
								item.RotateMatrix = wkMatrix; // 項目のRotateMatrixにwkMatrixを格納する
							}
						}
					}
				}
			}
		}
	}

	// シンボルを上書き
	private void OverwriteRefSymbols(string folderID, DesignSymbolTable newDesignSymbolTable)
	{
		DesignSymbolFolder wkFolder; // フォルダ
		DesignSymbolItem item = default(DesignSymbolItem); // 項目
		DesignSymbolItem wkItem; // 項目
		ValleLia.Math.Matrix wkMatrix; // 回転行列
		int idx; // インデックス
		int i; // カウンタ
		int i1; // カウンタ
		// Every matched item is overwritten, with no condition. Its reference symbol becomes a
		// clone of the default's, or null, it takes the default rotation, and its image is
		// released.
		if (newDesignSymbolTable.folders.ContainsKey(folderID)) // 新規の図例データがフォルダIDを持つとき
		{
			DesignSymbolFolder folder = newDesignSymbolTable.folders[folderID]; // 新規図例データのフォルダIDの項目を取得
			if (this.folders.ContainsKey(folderID))
			{
				wkFolder = this.folders[folderID];
				for (i = 0; i <= folder.ItemCount - 1; i++)
				{
					wkItem = folder[i];
					idx = -1;
					for (i1 = 0; i1 <= wkFolder.ItemCount - 1; i1++)
					{
						item = wkFolder[i1];
						if (wkItem.ItemID == item.ItemID) // 図例の項目IDが等しいとき
						{
							idx = i1;
							break;
						}
					}
					// 項目IDが等しいデータが見つかったとき
					if (idx >= 0)
					{
						item = wkFolder[idx];
						if (wkItem.RefSymbolID != null) // 新項目の図例IDがあるとき
						{
							item.RefSymbolID = (PartsID)wkItem.RefSymbolID.Clone(); // 新項目の図例IDのコピーを現項目の図例IDに割り当てる
						}
						else
						{
							item.RefSymbolID = null; // 現項目の図例IDにnullを設定する
						}
						wkMatrix = wkItem.RotateMatrix; // wkMatrixに回転行列を格納する
						item.RotateMatrix = wkMatrix; // item.RotateMatrixに回転行列を格納する
						// 古い画像を破棄
						item.DeleteImage();
					}
				}
			}
		}
	}

	// 新規の項目を追加
	private void AddNewItems(string folderID, DesignSymbolTable newDesignSymbolTable, string[] newNames)
	{
		DesignSymbolFolder wkFolder = default(DesignSymbolFolder); // フォルダ
		DesignSymbolItem item; // 項目
		int j; // カウンタ
		int idx; // 挿入位置
		bool exists; // 既に存在するかどうか
		DesignSymbolItem wkItem; // 項目
		int i; // カウンタ
		ArrayList names; // 項目の列挙体
		DesignSymbolItem lastItem; // 直前の項目
		// The call does nothing if the source folder is missing. If the target folder is missing,
		// it is created under folderID.
		if (newDesignSymbolTable.folders.ContainsKey(folderID)) // 図例データがフォルダIDを含むとき
		{
			// 新規の図例
			DesignSymbolFolder folder = newDesignSymbolTable.folders[folderID]; // 図例データのフォルダIDの項目を取得
			names = null; // nullで初期化
			// A null name list means no filter, so every missing item is added.
			if (newNames != null) // 新規の図例があるとき
			{
				names = new ArrayList(); // 配列内部処理クラスのインスタンスを作る
				for (i = 0; i <= newNames.Length - 1; i++)
				{
					names.Add(newNames[i]); // 図例を追加する
				}
			}
			if (this.folders.ContainsKey(folderID)) // フォルダIDを持つとき
			{
				wkFolder = this.folders[folderID];
			}
			else
			{
				wkFolder = new DesignSymbolFolder(); // DesignSymbolFolderを新規作成
				wkFolder.FolderFullID = folderID; // フォルダのフルIDにfolderIDを設定する
				this.folders[folderID] = wkFolder; // wkFolderをthis.foldersのfolderIDのキーに設定する
			}
			lastItem = null; // nullで初期化
			// Walks the default items in order. lastItem holds the previous default item, so each
			// new item lands right after its predecessor in the current folder.
			for (i = 0; i <= folder.ItemCount - 1; i++)
			{
				idx = -1; // -1で初期化
				exists = false;
				wkItem = folder[i];
				for (j = 0; j <= wkFolder.ItemCount - 1; j++)
				{
					item = wkFolder[j];
					// 直前の項目の位置を探索する
					if (lastItem != default(DesignSymbolItem)) // 直前の項目があるとき
					{
						// Records the predecessor's last position seen before the scan stops. The
						// scan stops early only when the current item already exists.
						if (lastItem.ItemID == item.ItemID) // 図例の項目IDが直前の項目のIDと等しいとき
						{
							idx = j;
						}
					}
					if (wkItem.ItemID == item.ItemID) // 既に同じ項目IDがあるとき
					{
						exists = true;
						break;
					}
				}
				// Items that already exist are never duplicated or updated. Items filtered out
				// still become lastItem below.
				if (!exists && (names == null || names.Contains(wkItem.ItemID))) // 存在せず、図例のリストが空か項目IDを含むとき
				{
					// Example: default A,B,C and current A,C. For B, lastItem is A at index 0, and
					// 0 is below 2-1, so a copy of B goes in at 1, giving A,B,C. If the
					// predecessor is absent or is the last item, the copy is appended instead.
					if (idx >= 0 && idx < this.folders[folderID].ItemCount - 1) // 直前の項目が見つかり、最後の項目でないとき
					{
						item = new DesignSymbolItem(); // 新規アイテム作成
						// A new item filled through Copy is inserted, not the default item object
						// itself.
						item.Copy(wkItem); // wkItemをコピーする
						this.folders[folderID].Insert(idx + 1, item); // foldersのfolderIDのインデックスidx+1の場所に挿入
					}
					else
					{
						item = new DesignSymbolItem(); // 新規アイテム作成
						item.Copy(wkItem); // wkItemをコピーする
						this.folders[folderID].Add(item); // foldersのfolderIDキー値にitemを追加
					}
				}
				// lastItem moves on for every default item, whether it was added or not.
				lastItem = wkItem; // lastItemにwkItemを設定
			}
		}
	}

	// 指定した要素を追加
	private void AddFrom(DesignSymbolTable source, string folderID, string itemID, string beforeItemID, bool overwritePriority)
	{
		DesignSymbolFolder wkFolder;
		DesignSymbolFolder folder; // フォルダ
		DesignSymbolItem item = default(DesignSymbolItem); // 項目
		DesignSymbolItem wkItem = default(DesignSymbolItem); // 項目
		DesignSymbolItem wkItem2; // 項目
		DesignSymbolItem newItem; // 新規の項目
		int i; // カウンタ
		int j; // カウンタ
		int insPos; // 挿入位置

		// フォルダIDを言語に合わせる
		string sourceOrgFolderName = new PartsID(folderID).GetPartsIDByLanguage().FolderFullID;

		// folderID is passed through GetPartsIDByLanguage first. The resulting key is used for
		// both the source table and this one.
		if (source.folders.ContainsKey(sourceOrgFolderName)) // 引数のsourceにフォルダが含まれていたら
		{
			folder = source.folders[sourceOrgFolderName]; // 新規の図例

			item = null; // ローカル変数初期化
			// Only the first source item with itemID is used. If none matches, the call does
			// nothing.
			for (j = 0; j <= folder.ItemCount - 1; j++)
			{
				wkItem = folder[j];
				if (wkItem.ItemID == itemID) // アイテムIDが指定したアイテムIDと等しい時
				{
					item = wkItem; // 引数のitemIDを持つアイテムを変数itemに格納して抜ける
					break;
				}
			}

			// 一致する項目が見つかったとき
			if (item != default(DesignSymbolItem))
			{
				// The target folder is created when it is missing, so this call can add a folder.
				if (this.folders.ContainsKey(sourceOrgFolderName)) // フォルダに引数のフォルダが含まれているとき
				{
					wkFolder = this.folders[sourceOrgFolderName];
				}
				else // 含まれていないとき
				{
					wkFolder = new DesignSymbolFolder(); // DesignSymbolFolderを新規作成
					wkFolder.FolderFullID = sourceOrgFolderName;
					this.folders[wkFolder.FolderFullID] = wkFolder; // キー値を設定してfoldersに格納
				}

				// With overwritePriority, an existing item with the same ID is overwritten in
				// place by Copy and nothing is inserted. Without it, no existence check is made
				// and a copy is always inserted.
				if (overwritePriority)
				{
					for (j = 0; j <= wkFolder.ItemCount - 1; j++)
					{
						wkItem2 = wkFolder[j];
						if (wkItem2.ItemID == itemID)
						{
							// sourceの値を優先して変更する
							wkItem2.Copy(item);
							return;
						}
					}
				}
				// The default position is the end of the folder.
				insPos = wkFolder.ItemCount;

				// 挿入位置の指定があるとき
				if (!string.IsNullOrEmpty(beforeItemID))
				{
					i = 0;
					for (i = 0; i <= wkFolder.ItemCount - 1; i++)
					{
						// アイテムが等しい時
						if (wkFolder[i].ItemID == beforeItemID)
						{
							// Inserts right after the first item with beforeItemID. If that ID is
							// not found, the end position is kept.
							insPos = i + 1;
							break;
						}
					}
				}
				// 新規の項目
				newItem = new DesignSymbolItem(); // 新規アイテム作成
				newItem.Copy(item); // itemの内容をコピーする
				wkFolder.Insert(insPos, newItem); // wkFolderの「insPos」の場所に挿入
			}
		}
	}
	private void AddFrom(DesignSymbolTable source, string folderID, string itemID, string beforeItemID)
	{
		this.AddFrom(source, folderID, itemID, beforeItemID, false); // 上書きを優先せずに図例を追加する
	}

	// 指定した要素を追加(画像のコピーのみ)
	private void AddFromImageCopy2021(DesignSymbolTable source, string folderID, string itemID, PartsID symbolID)
	{
		DesignSymbolFolder wkFolder;
		DesignSymbolFolder folder; // フォルダ
		// サーチ対象のフォルダ取得
		string sourceOrgFolderName = new PartsID(folderID).GetPartsIDByLanguage().FolderFullID; // フォルダIDを言語に合わせる
		// Looks for a source item whose ID and reference symbol both match and that has an image.
		// If none is found, nothing is copied.
		if (source.folders.ContainsKey(sourceOrgFolderName)) // データのフォルダに引数のフォルダが含まれていたら
		{
			folder = source.folders[sourceOrgFolderName];
			DesignSymbolItem wkItem;
			DesignSymbolItem item = null; // ローカル変数初期化
			for (var j = 0; j < folder.ItemCount; j++)
			{
				wkItem = folder[j];
				// 名前が同じで画像が登録している記号を探す
				if (wkItem.ItemID == itemID && wkItem.RefSymbolID.IsEqual(symbolID) && wkItem.Image != null)
				{
					item = wkItem;
					break;
				}
			}

			// 一致する項目が見つかったとき
			if (item != null)
			{
				// The target folder is created when it is missing. A new empty folder has no item
				// to receive the image and stays in the table empty.
				if (this.folders.ContainsKey(sourceOrgFolderName))
					wkFolder = this.folders[sourceOrgFolderName];
				else
				{
					wkFolder = new DesignSymbolFolder();
					wkFolder.FolderFullID = sourceOrgFolderName;
					this.folders[wkFolder.FolderFullID] = wkFolder;
				}
				// 修正対象となるフォルダに同じ名前の記号がいたら、画像をコピーする。
				for (var j = 0; j < wkFolder.ItemCount; j++)
				{
					DesignSymbolItem wkItem2 = wkFolder[j];
					// Only the first current item matching both ID and symbol gets the image. It
					// receives a Clone, so the Image object is not shared with the source.
					if (wkItem2.ItemID == itemID && wkItem2.RefSymbolID.IsEqual(symbolID))
					{
						// 画像をコピーする
						wkItem2.Image = (Image)item.Image.Clone();
						break;
					}
				}
			}
		}
	}

	//--------------------------------------------------------------------------
	// [ IDisposableを実装 ]
	//--------------------------------------------------------------------------
	protected virtual void Dispose(bool disposing)
	{
		// Only the images are released. The folders stay in the table.
		if (disposing) // 第1引数にTrueが指定された場合
		{
			// マネージ オブジェクトを解放する
			DeleteImage(); // 画像の破棄
		}
	}

	public void Dispose()
	{
		Dispose(true);
		// Explicit disposal has already done the cleanup, so the runtime is told that no finalizer
		// call is needed.
		System.GC.SuppressFinalize(this);
	}
}
