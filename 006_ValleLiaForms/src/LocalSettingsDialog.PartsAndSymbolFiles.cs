/*
 * Packs the user's parts, lighting-plan design symbols, parts library and IFC export settings into
 * streams and ID entries on a LocalSettingsData, and restores them from it. The parts,
 * design-symbol and library Save methods each attach a new MemoryStream to the data, write file
 * sections into it with SectionFileWriter in a fixed order, and add an ID to data.IDs. The
 * matching Load method rewinds that stream and reads the sections back in the same order, so the
 * two orders must stay in step. Before restoring, each Load method moves the current files into a
 * freshly created temporary folder and returns the (source, destination) pairs it used. The
 * isSharing flag picks, through the GetPath helpers, between shared-folder paths and local common
 * paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Windows.Forms;

using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Tools.IFCdirect;
using ValleLia.Forms.Controls;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Forms
{
	public partial class LocalSettingsDialog :
		Form,
		ILocalSettingsDialog,
		IHelpTopic
	{
		#region IFC直接設定ファイル用

		/// <summary>IFCExport設定項目を保存します。
		/// </summary>
		/// <param name="data">設定データ</param>
		private void SaveIFCExportSettings(
			LocalSettingsData data)
		{
			// 設定ファイルの読込
			var xml = new ExportSaveSets();
			// Loads the export settings under this id from the application settings, then saves
			// them under the same id into data.LocalSettings, so the values are copied into the
			// settings data.
			var id = "Cmd.IFCdirect.ExportSettingsDialog";
			xml.Load(id, Application.Settings);

			// 設定データの保存
			xml.Save("Cmd.IFCdirect.ExportSettingsDialog", data.LocalSettings);
		}

		/// <summary>IFCExport設定項目をクリアします。
		/// </summary>
		/// <param name="defaultData">設定データ</param>
		private void ClearIFCExportSettings(
			LocalSettingsData defaultData)
		{
			// 設定ファイルの読込
			var xml = new ExportSaveSets();
			// The settings are read from the default data's LocalSettings, so the following Save
			// writes those default values out.
			xml.Load("Cmd.IFCdirect.ExportSettingsDialog", defaultData.LocalSettings);

			// 設定データの保存
			xml.Save("Cmd.IFCdirect.ExportSettingsDialog", data.LocalSettings);
		}

		#endregion

		/// <summary>部品フォルダパスの取得
		/// </summary>
		/// <param name="isSharing">共有フォルダの場合= true</param>
		/// <returns>部品フォルダのパス</returns>
		private string GetPathParts(
			bool isSharing)
		{
			// In shared mode the path comes from the sharing settings; otherwise it is the local
			// common parts folder. Callers append file names straight onto the result, with no
			// separator added in between.
			string result;

			// パス
			result = (isSharing) ?
				Application.SharingSettings.FullPathParts :
				Application.Directories.Parts.Common;

			return result;
		}

		/// <summary>部品シート保存フォルダのパスの取得
		/// </summary>
		/// <param name="isSharing">共有フォルダの場合= true</param>
		/// <returns>部品シート保存フォルダのパス</returns>
		private string GetPathPartsSheet(
			bool isSharing)
		{
			// Same pattern as GetPathParts: the sharing settings path when sharing, otherwise the
			// local user parts sheet folder.
			string result;

			// パス
			result = (isSharing) ?
				Application.SharingSettings.FullPathPartsSheet :
				Application.Directories.Parts.CommonUserParts;

			return result;
		}

		/// <summary>部品アイコン保存フォルダのパスの取得
		/// </summary>
		/// <param name="isSharing">共有フォルダの場合= true</param>
		/// <returns>部品アイコン保存フォルダのパス</returns>
		private string GetPathPartsIcon(
			bool isSharing)
		{
			string result;

			// パス
			result = (isSharing) ?
				Application.SharingSettings.FullPathPartsIcon :
				Application.Directories.Parts.CommonUserPartsIcon;

			return result;
		}

		/// <summary>部品検索シート保存フォルダのパスの取得
		/// </summary>
		/// <param name="isSharing">共有フォルダの場合= true</param>
		/// <returns>部品検索シート保存フォルダのパス</returns>
		private string GetPathPartsSearchSheet(
			bool isSharing)
		{
			string result;

			// パス
			result = (isSharing) ?
				Application.SharingSettings.FullPathPartsSearchSheet :
				Application.Directories.Parts.CommonUserSearchSheets;

			return result;
		}

		/// <summary>部品検索画像保存フォルダのパスの取得
		/// </summary>
		/// <param name="isSharing">共有フォルダの場合= true</param>
		/// <returns>部品検索画像保存フォルダのパス</returns>
		private string GetPathPartsSearchImage(
			bool isSharing)
		{
			string result;

			// パス
			result = (isSharing) ?
				Application.SharingSettings.FullPathPartsSearchImage :
				Application.Directories.Parts.CommonUserSearchImages;

			return result;
		}



		/// <summary>[照明計画]部品フォルダパスの取得
		/// </summary>
		/// <param name="isSharing">共有フォルダの場合= true</param>
		/// <returns>部品フォルダのパス</returns>
		private string GetPathDesignSymbolSheet(
			bool isSharing)
		{
			// The design-symbol helpers below follow the same sharing-or-local choice as the parts
			// helpers above.
			string result;

			// パス
			result = (isSharing) ?
				Application.SharingSettings.FullPathDesignSymbolSheet :
				Application.Directories.Parts.CommonUserDesignSymbol;

			return result;
		}

		/// <summary>[照明計画]の部品のアイコン保存フォルダのパスの取得
		/// </summary>
		/// <param name="isSharing">共有フォルダの場合= true</param>
		/// <returns>部品のアイコン保存フォルダのパス</returns>
		private string GetPathDesignSymbolIcon(
			bool isSharing)
		{
			string result;

			// パス
			result = (isSharing) ?
				Application.SharingSettings.FullPathDesignSymbolIcon :
				Application.Directories.Parts.CommonUserDesignSymbolIcon;

			return result;
		}

		/// <summary>[照明計画]照明器具部品フォルダパスの取得
		/// </summary>
		/// <param name="isSharing">共有フォルダの場合= true</param>
		/// <returns>部品フォルダのパス</returns>
		private string GetPathLuminousPlanner(
			bool isSharing)
		{
			string result;

			// パス
			result = (isSharing) ?
				Application.SharingSettings.FullPathLuminousPlanner :
				Application.Directories.Parts.CommonLuminousPlanner;

			return result;
		}

		/// <summary>[照明計画]の用途照明部品保存フォルダのパスの取得
		/// </summary>
		/// <param name="isSharing">共有フォルダの場合= true</param>
		/// <returns>用途照明部品保存フォルダのパス</returns>
		private string GetPathLpLuminousUserParts(
			bool isSharing)
		{
			string result;

			// パス
			result = (isSharing) ?
				Application.SharingSettings.FullPathLpLuminousUserParts :
				Application.Directories.Parts.CommonLpLuminousUserParts;

			return result;
		}

		/// <summary>部品ライブラリ保存フォルダのパスの取得
		/// </summary>
		/// <param name="isSharing">共有フォルダの場合= true</param>
		/// <returns>部品ライブラリのパス</returns>
		private string GetPathLibrary(
			bool isSharing)
		{
			// Unlike the other helpers, the local case here is the local data files folder rather
			// than a folder under Parts.
			string result;

			// パス
			result = (isSharing) ?
				Application.SharingSettings.FullPathLibrary :
				Application.Directories.LocalDataFiles;

			return result;
		}

		/// <summary>指定ディレクトリ内にあるファイルやディレクトリを
		/// 指定したディレクトリに移動します
		/// </summary>
		/// <param name="copyDirOrFileList">移動するディレクトリとファイルのリスト</param>
		private void MoveToTemporaryDir(
			List<Tuple<string, string>> copyDirOrFileList)
		{
			// An empty list does nothing.
			if ( 0 < copyDirOrFileList.Count)
			{
				// dirRoot stays true only if every pair has its source and destination on the same
				// root. A single pair on a different root switches the whole list to
				// copy-then-delete.
				bool dirRoot = true;
				foreach (var copy in copyDirOrFileList)
				{
					dirRoot = (StringConvert.IsSameRoot(copy.Item1, copy.Item2)) ? dirRoot : false;
				}

				// ドライブレターが違う
				if (!dirRoot)
				{
					// コピー
					foreach (var copy in copyDirOrFileList)
					{
						// ファイル
						if (File.Exists(copy.Item1))
						{
							// File.Copy is called without overwrite, so it throws if the
							// destination exists. The callers build their destinations inside a
							// temporary folder they have just created.
							File.Copy(copy.Item1, copy.Item2);
						}
						// フォルダ
						else if (Directory.Exists(copy.Item1))
						{
							Application.Directories.DirectoryCopy(copy.Item1, copy.Item2, true);
						}
					}

					// 削除
					foreach (var copy in copyDirOrFileList)
					{
						// ファイル
						if (File.Exists(copy.Item1))
						{
							File.Delete(copy.Item1);
						}
						// フォルダ
						else if (Directory.Exists(copy.Item1))
						{
							Directory.Delete(copy.Item1, true);
						}
					}
				}

				// ドライブレターが同じ
				else
				{
					// Directory.Move accepts both files and directories, so file entries also go
					// through it. It cannot cross volumes, which is why the same-root check above
					// chooses this branch.
					foreach (var copy in copyDirOrFileList)
					{
						// 移動する
						// Directory.Move は一時的な領域へのコピーがないので、ファイル操作が速い
						// コピーすると処理時間はほぼ 2倍になる
						Directory.Move(copy.Item1, copy.Item2);
					}
				}
			}
		}

		/// <summary>指定したところにある部品ファイルの  
		/// フルパスリストを取得します。
		/// </summary>
		/// <returns>リスト</returns>
		private List<string> GetSystemPartsFilePaths(
			)
		{
			// The result can be empty, for example when LocalPrevious is missing. Files are listed
			// pattern by pattern, and SaveSystemParts writes them in that same order.
			List<string> result = new List<String>();

			// ローカルデータ内にある部品は限定する
			if (Directory.Exists(Application.Directories.Parts.LocalPrevious))
			{
				// In Directory.GetFiles only * and ? are wildcards, so the bracketed part of the
				// pattern must match literally.
				string extensionDat = "*PreviousValue[Machine].dat";
				result.AddRange(Directory.GetFiles(Application.Directories.Parts.LocalPrevious, extensionDat));
				string extensionCtrl = "*PreviousValue[MachineCtrl].dat";
				result.AddRange(Directory.GetFiles(Application.Directories.Parts.LocalPrevious, extensionCtrl));
				string extensionParam = "*PreviousValue[Parametric].dat";
				result.AddRange(Directory.GetFiles(Application.Directories.Parts.LocalPrevious, extensionParam));
			}

			return result;
		}

		/// <summary>[照明計画]部品ファイルのフルパスリストを取得します。
		/// </summary>
		/// <returns>リスト</returns>
		private List<string> GetSystemDesignSymbolFilePaths(
			)
		{
			List<string> result = new List<String>();

			// ローカルデータ内にある部品は限定する
			if (Directory.Exists(Application.Directories.Parts.LocalPrevious))
			{
				string extensionDat = "*PreviousValue[DesignSymbol].dat";
				result.AddRange(Directory.GetFiles(Application.Directories.Parts.LocalPrevious, extensionDat));
				string extensionCtrl = "*PreviousValue[DesignSymbolCtrl].dat";
				result.AddRange(Directory.GetFiles(Application.Directories.Parts.LocalPrevious, extensionCtrl));
			}

			return result;
		}

		/// <summary>設定データ内のファイル名からフォルダ内のパスを取得します。
		/// </summary>
		/// <param name="folder">フォルダのパス</param>
		/// <param name="fileName">ファイル名</param>
		/// <returns>フォルダ内のファイルのパス</returns>
		private static string GetPathInFolder(
			string folder,
			string fileName)
		{
			// Only a bare file name is accepted. If fileName has a directory part, GetFileName
			// returns something different and the method throws. Empty, "." and ".." are rejected
			// too. Example: "a.dat" gives folder + "a.dat", while "sub\a.dat" throws
			// InvalidDataException.
			string name = Path.GetFileName(fileName);
			if (string.IsNullOrEmpty(name) || name == "." || name == ".." || name != fileName)
			{
				throw new InvalidDataException(fileName);
			}
			// The folder is concatenated directly, so it must already end with a separator.
			return folder + name;
		}

		/// <summary>ユーザー部品設定項目を読み込みます。
		/// </summary>
		/// <param name="data">設定データ</param>
		/// <param name="isSharing">共有フォルダの場合= true</param>
		/// <returns>戻っていない部品ファイルのパスのリスト</returns>
		private List<Tuple<string, string>> LoadUserParts(
			LocalSettingsData data,
			bool isSharing)
		{
			List<Tuple<string, string>> result;

			// パスの取得
			string pathParts = GetPathParts(isSharing);
			string pathPartsSheet = GetPathPartsSheet(isSharing);
			string pathPartsIcon = GetPathPartsIcon(isSharing);
			string pathPartsSearchSheet = GetPathPartsSearchSheet(isSharing);
			string pathPartsSearchImage = GetPathPartsSearchImage(isSharing);

			// 一時ディレクトリフォルダ内のIDを 次回、参照できるように移動させておきます 
			string temporaryDir = Application.Temporary.CreateFolder() + @"\";
			result = new List<Tuple<string, string>>();
			if (Directory.Exists(pathPartsSheet))
			{
				// The whole sheet folder is moved as one entry and renamed SheetsUserParts in the
				// temporary folder.
				result.Add(new Tuple<string, string>(pathPartsSheet, temporaryDir + @"SheetsUserParts"));
			}
			string filename = pathParts + @"SpotPartsTreeUser.xml";
			if (File.Exists(filename))
			{
				string move = @"SpotPartsTreeUser.xml";
				string from = @"SpotPartsTreeUser.xml";
				result.Add(new Tuple<string, string>(
					pathParts + from,
					temporaryDir + move));
			}
			// Moving the current files away clears their destinations, so the restored files do
			// not mix with the old ones.
			MoveToTemporaryDir(result);

			// ローカルディレクトリが存在しない時には 作成します（※現在の動作だと起こらないはず）
			if (!Directory.Exists(Application.Directories.Parts.LocalPrevious))
			{
				Directory.CreateDirectory(Application.Directories.Parts.LocalPrevious);
			}

			// 部品シートファイル群の読込
			data.UserPartsStream.Position = 0;
			// The read order must match SaveUserParts: sheets, icons, search sheets, search
			// images, then the optional tree file.
			SectionFileReader.ReadFiles(data.UserPartsStream, pathPartsSheet);
			SectionFileReader.ReadFiles(data.UserPartsStream, pathPartsIcon);
			SectionFileReader.ReadFiles(data.UserPartsStream, pathPartsSearchSheet);
			SectionFileReader.ReadFiles(data.UserPartsStream, pathPartsSearchImage);

			// 部品系統図ファイルの読込
			if (data.UserPartsStream.Position < data.UserPartsStream.Length)
			{
				SectionFileReader.ReadFile(data.UserPartsStream, pathParts + @"SpotPartsTreeUser.xml");
			}

			return result;
		}

		/// <summary>ユーザー部品設定項目を保存します。
		/// </summary>
		/// <param name="data">設定データ</param>
		/// <param name="isSharing">共有フォルダの場合= true</param>
		private void SaveUserParts(
			LocalSettingsData data,
			bool isSharing)
		{
			// パスの取得
			string pathParts = GetPathParts(isSharing);
			string pathPartsSheet = GetPathPartsSheet(isSharing);
			string pathPartsIcon = GetPathPartsIcon(isSharing);
			string pathPartsSearchSheet = GetPathPartsSearchSheet(isSharing);
			string pathPartsSearchImage = GetPathPartsSearchImage(isSharing);

			// 設定ファイルの作成
			MemoryStream stream = new MemoryStream();
			data.UserPartsStream = stream;
			BinaryWriter writer = new BinaryWriter(stream);

			// 部品シートファイル群の保存
			SectionFileWriter.WriteFiles(data.UserPartsStream, pathPartsSheet);
			SectionFileWriter.WriteFiles(data.UserPartsStream, pathPartsIcon);
			SectionFileWriter.WriteFiles(data.UserPartsStream, pathPartsSearchSheet);
			SectionFileWriter.WriteFiles(data.UserPartsStream, pathPartsSearchImage);

			// 部品系統図ファイルの保存
			if (File.Exists(pathParts + @"SpotPartsTreeUser.xml"))
			{
				SectionFileWriter.WriteFile(data.UserPartsStream, pathParts + @"SpotPartsTreeUser.xml");
			}

			var id = @"UserParts";
			// The ID records that this group is present in the saved data.
			data.IDs.Add(id);
		}

		/// <summary>システム部品設定項目を読み込みます。
		/// </summary>
		/// <param name="data">設定データ</param>
		/// <param name="isSharing">共有フォルダの場合= true</param>
		private List<Tuple<string, string>> LoadSystemParts(
			LocalSettingsData data,
			bool isSharing)
		{
			List<Tuple<string, string>> result;

			// 一時ディレクトリフォルダ内のIDを 次回、参照できるように移動させておきます 
			string temporaryDir = Application.Temporary.CreateFolder() + @"\";
			result = new List<Tuple<string, string>>();

			foreach (var pathPart in GetSystemPartsFilePaths())
			{
				// The destination is named after the file without its extension. For example,
				// "xPreviousValue[Machine].dat" goes to temporaryDir + "xPreviousValue[Machine]".
				var cpyTempDirId = temporaryDir + Path.GetFileNameWithoutExtension(pathPart);
				result.Add(new Tuple<string, string>(pathPart, cpyTempDirId));
			}
			MoveToTemporaryDir(result);

			// ローカルディレクトリが存在しない時には 作成します（※現在の動作だと起こらないはず）
			if (!Directory.Exists(Application.Directories.Parts.LocalPrevious))
			{
				Directory.CreateDirectory(Application.Directories.Parts.LocalPrevious);
			}

			// システム部品ファイル群の読込
			data.SystemPartsStream.Position = 0;
			// Stream layout: an Int32 count, then for each file a length-prefixed name string
			// followed directly by that file's section. The reader and SectionFileReader share the
			// stream's position, so they must alternate exactly in this order.
			BinaryReader reader = new BinaryReader(data.SystemPartsStream);
			int fileNum = reader.ReadInt32();
			for (int index = 0; index < fileNum; index++)
			{
				string file = reader.ReadString();
				// GetPathInFolder rejects any stored name that carries a directory part, so every
				// restored file lands directly in LocalPrevious.
				SectionFileReader.ReadFile(data.SystemPartsStream,
					GetPathInFolder(Application.Directories.Parts.LocalPrevious, file));
			}
			return result;
		}

		/// <summary>システム部品設定項目を保存します。
		/// </summary>
		/// <param name="data">設定データ</param>
		/// <param name="isSharing">共有フォルダの場合= true</param>
		private void SaveSystemParts(
			LocalSettingsData data,
			bool isSharing)
		{
			// 設定ファイルの作成
			MemoryStream stream = new MemoryStream();
			data.SystemPartsStream = stream;
			var writer = new BinaryWriter(stream);

			var pathFiles = GetSystemPartsFilePaths();

			// システム部品ファイル群の保存
			writer.Write(pathFiles.Count);
			foreach (var pathFile in pathFiles)
			{
				// Each name is written just before its section, matching the
				// ReadString-then-ReadFile order of the loader.
				writer.Write(Path.GetFileName(pathFile));
				SectionFileWriter.WriteFile(data.SystemPartsStream, pathFile);
			}

			var id = @"SystemParts";
			data.IDs.Add(id);
		}

		/// <summary>ユーザー設定項目を読み込みます。
		/// </summary>
		/// <param name="data">設定データ</param>
		/// <param name="isSharing">共有フォルダの場合= true</param>
		/// <returns>戻っていない部品ファイルのパスのリスト</returns>
		private List<Tuple<string, string>> LoadUserDesignSymbol(
			LocalSettingsData data,
			bool isSharing)
		{
			List<Tuple<string, string>> result;

			// パスの取得
			string pathParts = GetPathParts(isSharing);
			string pathPartsSheet = GetPathDesignSymbolSheet(isSharing);
			string pathPartsIcon = GetPathDesignSymbolIcon(isSharing);
			string luminousPlanner = GetPathLuminousPlanner(isSharing);
			string uLpLuminousUserParts = GetPathLpLuminousUserParts(isSharing);

			// 一時ディレクトリフォルダ内のIDを 次回、参照できるように移動させておきます 
			string temporaryDir = Application.Temporary.CreateFolder() + @"\";
			result = new List<Tuple<string, string>>();
			if (Directory.Exists(pathPartsSheet))
			{
				// The design-symbol sheet folder is moved aside as a whole under
				// SheetsUserDesignSymbol.
				result.Add(new Tuple<string, string>(pathPartsSheet, temporaryDir + @"SheetsUserDesignSymbol"));
			}
			string filename = pathParts + @"SpotPartsTreeUserDesignSymbol.xml";
			if (File.Exists(filename))
			{
				string move = @"SpotPartsTreeUserDesignSymbol.xml";
				string from = @"SpotPartsTreeUserDesignSymbol.xml";
				result.Add(new Tuple<string, string>(
					pathParts + from,
					temporaryDir + move));
			}
			MoveToTemporaryDir(result);

			// ローカルディレクトリが存在しない時には 作成します（※現在の動作だと起こらないはず）
			if (!Directory.Exists(Application.Directories.Parts.LocalPrevious))
			{
				Directory.CreateDirectory(Application.Directories.Parts.LocalPrevious);
			}

			// 照明計画の部品シートファイル群の読込
			data.UserDesignSymbolStream.Position = 0;
			SectionFileReader.ReadFiles(data.UserDesignSymbolStream, pathPartsSheet);
			SectionFileReader.ReadFiles(data.UserDesignSymbolStream, pathPartsIcon);

			// 照明計画の部品系統図ファイルの読込
			SectionFileReader.ReadFile(data.UserDesignSymbolStream, pathParts + @"SpotPartsTreeUserDesignSymbol.xml");

			// 計画例ファイル等読込
			if (data.UserDesignSymbolStream.Position < data.UserDesignSymbolStream.Length)
			{
				// All files in the section are read here, while SaveUserDesignSymbol writes only
				// *.xml and *.PartsSheet from these folders.
				SectionFileReader.ReadFiles(data.UserDesignSymbolStream, luminousPlanner);
				SectionFileReader.ReadFiles(data.UserDesignSymbolStream, uLpLuminousUserParts);
			}
			return result;
		}

		/// <summary>ユーザー設定項目を保存します。
		/// </summary>
		/// <param name="data">設定データ</param>
		/// <param name="isSharing">共有フォルダの場合= true</param>
		private void SaveUserDesignSymbol(
			LocalSettingsData data,
			bool isSharing)
		{
			// パスの取得
			string pathParts = GetPathParts(isSharing);
			string pathPartsSheet = GetPathDesignSymbolSheet(isSharing);
			string pathPartsIcon = GetPathDesignSymbolIcon(isSharing);
			string luminousPlanner = GetPathLuminousPlanner(isSharing);
			string uLpLuminousUserParts = GetPathLpLuminousUserParts(isSharing);

			// 設定ファイルの作成
			MemoryStream stream = new MemoryStream();
			data.UserDesignSymbolStream = stream;
			BinaryWriter writer = new BinaryWriter(stream);

			// 照明計画の部品シートファイル群の保存
			SectionFileWriter.WriteFiles(data.UserDesignSymbolStream, pathPartsSheet);
			SectionFileWriter.WriteFiles(data.UserDesignSymbolStream, pathPartsIcon);

			// 照明計画の部品系統図ファイルの保存
			SectionFileWriter.WriteFile(data.UserDesignSymbolStream,
				pathParts + @"SpotPartsTreeUserDesignSymbol.xml");

			// 計画例ファイル等の保存
			SectionFileWriter.WriteFiles(data.UserDesignSymbolStream, luminousPlanner, "*.xml");
			SectionFileWriter.WriteFiles(data.UserDesignSymbolStream, uLpLuminousUserParts, "*.PartsSheet");

			var id = @"UserDesignSymbol";
			data.IDs.Add(id);
		}

		/// <summary>システム設定項目を読み込みます。
		/// </summary>
		/// <param name="data">設定データ</param>
		/// <param name="isSharing">共有フォルダの場合= true</param>
		private List<Tuple<string, string>> LoadSystemDesignSymbol(
			LocalSettingsData data,
			bool isSharing)
		{
			List<Tuple<string, string>> result;

			// 一時ディレクトリフォルダ内のIDを 次回、参照できるように移動させておきます 
			string temporaryDir = Application.Temporary.CreateFolder() + @"\";
			result = new List<Tuple<string, string>>();

			foreach (var pathPart in GetSystemDesignSymbolFilePaths())
			{
				// The same naming as LoadSystemParts, applied to the design-symbol previous-value
				// files.
				var cpyTempDirId = temporaryDir + Path.GetFileNameWithoutExtension(pathPart);
				result.Add(new Tuple<string, string>(pathPart, cpyTempDirId));
			}
			MoveToTemporaryDir(result);

			// ローカルディレクトリが存在しない時には 作成します（※現在の動作だと起こらないはず）
			if (!Directory.Exists(Application.Directories.Parts.LocalPrevious))
			{
				Directory.CreateDirectory(Application.Directories.Parts.LocalPrevious);
			}

			// システム部品ファイル群の読込
			data.SystemDesignSymbolStream.Position = 0;
			// The layout is the same count-name-section sequence written by
			// SaveSystemDesignSymbol.
			BinaryReader reader = new BinaryReader(data.SystemDesignSymbolStream);
			int fileNum = reader.ReadInt32();
			for (int index = 0; index < fileNum; index++)
			{
				string file = reader.ReadString();
				SectionFileReader.ReadFile(data.SystemDesignSymbolStream,
					GetPathInFolder(Application.Directories.Parts.LocalPrevious, file));
			}
			return result;
		}

		/// <summary>システム設定項目を保存します。
		/// </summary>
		/// <param name="data">設定データ</param>
		/// <param name="isSharing">共有フォルダの場合= true</param>
		private void SaveSystemDesignSymbol(
			LocalSettingsData data,
			bool isSharing)
		{
			// 設定ファイルの作成
			MemoryStream stream = new MemoryStream();
			data.SystemDesignSymbolStream = stream;
			var writer = new BinaryWriter(stream);

			var pathFiles = GetSystemDesignSymbolFilePaths();

			// システム部品ファイル群の保存
			writer.Write(pathFiles.Count);
			foreach (var pathFile in pathFiles)
			{
				writer.Write(Path.GetFileName(pathFile));
				SectionFileWriter.WriteFile(data.SystemDesignSymbolStream, pathFile);
			}

			var id = @"SystemDesignSymbol";
			data.IDs.Add(id);
		}

		/// <summary>部品ライブラリ設定項目を読み込みます。
		/// </summary>
		/// <param name="data">設定データ</param>
		/// <param name="isSharing">共有フォルダの場合= true</param>
		/// <returns>戻っていない部品ファイルのパスのリスト</returns>
		private List<Tuple<string, string>> LoadPartsLibrary(
			LocalSettingsData data,
			bool isSharing)
		{
			List<Tuple<string, string>> result;

			// 部品ライブラリ設定ファイルの読込
			Application.MainForm.ShortcutBar.ClearUserImages();

			// パスの取得
			string pathLibrary = GetPathLibrary(isSharing);

			// 一時ディレクトリフォルダ内のIDを 次回、参照できるように移動させておきます 
			string temporaryDir = Application.Temporary.CreateFolder() + @"\";
			result = new List<Tuple<string, string>>();
			if (Directory.Exists(pathLibrary + @"LibraryAddSheets"))
			{
				result.Add(new Tuple<string, string>(
					pathLibrary + @"LibraryAddSheets",
					temporaryDir + @"LibraryAddSheets"));
			}
			if (Directory.Exists(pathLibrary + @"LibraryFiles"))
			{
				result.Add(new Tuple<string, string>(
					pathLibrary + @"LibraryFiles",
					temporaryDir + @"LibraryFiles"));
			}
			if (File.Exists(pathLibrary + @"LibraryPanel.dat"))
			{
				result.Add(new Tuple<string, string>(
					pathLibrary + @"LibraryPanel.dat",
					temporaryDir + @"LibraryPanel.dat"));
			}
			// The sheets, files and panel entries are moved aside before any library data is
			// restored.
			MoveToTemporaryDir(result);
			// LibraryImages is copied rather than moved, so the originals stay in place. It is
			// added to the result after MoveToTemporaryDir has run, so it is never moved.
			if (Directory.Exists(pathLibrary + @"LibraryImages"))
			{
				Application.Directories.DirectoryCopy(
					pathLibrary + @"LibraryImages", temporaryDir + @"LibraryImages", true);

				result.Add(new Tuple<string, string>(
					pathLibrary + @"LibraryImages",
					temporaryDir + @"LibraryImages"));
			}

			// 一時ディレクトリを取得
			string temporaryDirPartsLib = Application.Temporary.CreateFolder() + @"\";

			// IDを一時センター経由で 次回使用時に移動させるので id を取得する
			data.PartsLibraryStream.Position = 0;
			// The read order matches SavePartsLibrary: add sheets, files, images, then the
			// optional panel file. Only the images section is redirected into the second temporary
			// folder.
			SectionFileReader.ReadFiles(data.PartsLibraryStream, pathLibrary + @"LibraryAddSheets");
			SectionFileReader.ReadFiles(data.PartsLibraryStream, pathLibrary + @"LibraryFiles");
			SectionFileReader.ReadFiles(data.PartsLibraryStream, temporaryDirPartsLib + @"LibraryImages");

			// SavePartsLibrary writes the panel only when the file exists, so remaining bytes show
			// that it is present.
			if (data.PartsLibraryStream.Position < data.PartsLibraryStream.Length)
			{
				SectionFileReader.ReadFile(data.PartsLibraryStream, pathLibrary + @"LibraryPanel.dat");
			}

			// ディレクトリ上の LibraryImages 内のファイルを整理して、中途半端なアイコン画像データは見えないようにする
			if (Directory.Exists(temporaryDirPartsLib + @"LibraryImages"))
			{
				// In debug mode the merge below is timed.
				if (Application.Debug)
				{
					Application.Timekeeper.Start();
				}
				string ext = @"*";
				var files = Directory.GetFiles(temporaryDirPartsLib + @"LibraryImages", ext);
				var images = new System.Collections.Generic.Dictionary<string, int>();

				for (int i = 0; i < files.Length; ++i)
				{
					// Size-suffixed names are reduced to one base name. The count starts at 0 for
					// the first variant and goes up by one for each further size. Example:
					// "a_64.png", "a_96.png" and "a_128.png" give "a.png" a count of 2, while a
					// lone "b_64.png" gives "b.png" a count of 0.
					string key = Path.GetFileName(files[i]);
					if (0 <= key.IndexOf("_64"))
					{
						key = key.Replace("_64.png", ".png");
					}
					else if (0 <= key.IndexOf("_96"))
					{
						key = key.Replace("_96.png", ".png");
					}
					else if (0 <= key.IndexOf("_128"))
					{
						key = key.Replace("_128.png", ".png");
					}
					if (!string.IsNullOrEmpty(key))
					{
						if (images.ContainsKey(key))
						{
							++images[key];
						}
						else
						{
							images.Add(key, 0);
						}
					}
				}

				foreach (var key in images.Keys)
				{
					// A count of 0 means only one size variant was restored. Every size variant of
					// that name is then deleted from the library images folder, and any error is
					// ignored.
					if (images[key] < 1)
					{
						try
						{
							// 1種類しかない中途半端部分を削除
							var file = key.Replace(".png", "_64.png");
							if (File.Exists(pathLibrary + @"LibraryImages\" + Path.GetFileName(file)))
							{
								File.Delete(pathLibrary + @"LibraryImages\" + Path.GetFileName(file));
							}
							file = key.Replace(".png", "_96.png");
							if (File.Exists(pathLibrary + @"LibraryImages\" + Path.GetFileName(file)))
							{
								File.Delete(pathLibrary + @"LibraryImages\" + Path.GetFileName(file));
							}
							file = key.Replace(".png", "_128.png");
							if (File.Exists(pathLibrary + @"LibraryImages\" + Path.GetFileName(file)))
							{
								File.Delete(pathLibrary + @"LibraryImages\" + Path.GetFileName(file));
							}
						}
						catch (Exception)
						{
						}
					}
				}
				if (Application.Debug)
				{
					Application.Timekeeper.End("統合後\t");
				}

				// 統合された正しいファイルを置く
				foreach (string file in files)
				{
					try
					{
						File.Copy(file, pathLibrary + @"LibraryImages\" + Path.GetFileName(file), true);
					}
					catch (Exception)
					{
					}
				}
			}

			// 一時ディレクトリを削除
			Application.Temporary.DeleteFolder(temporaryDirPartsLib);

			return result;
		}

		/// <summary>部品ライブラリ設定項目を保存します。
		/// </summary>
		/// <param name="data">設定データ</param>
		/// <param name="isSharing">共有フォルダの場合= true</param>
		private void SavePartsLibrary(
			LocalSettingsData data,
			bool isSharing)
		{
			// 部品ライブラリ設定ファイルの作成
			string pathLibrary = GetPathLibrary(isSharing);

			// IDを一時センター経由で 次回使用時に移動させる
			data.PartsLibraryStream = new MemoryStream();
			// The images section is always written, while the panel file is added only if it
			// exists. LoadPartsLibrary reads them in this same order.
			SectionFileWriter.WriteFiles(data.PartsLibraryStream, pathLibrary + @"LibraryAddSheets");
			SectionFileWriter.WriteFiles(data.PartsLibraryStream, pathLibrary + @"LibraryFiles");
			SectionFileWriter.WriteFiles(data.PartsLibraryStream, pathLibrary + @"LibraryImages");
			if (File.Exists(pathLibrary + @"LibraryPanel.dat"))
			{
				SectionFileWriter.WriteFile(data.PartsLibraryStream, pathLibrary + @"LibraryPanel.dat");
			}

			var id = @"PartsLibrary";
			// The ID records that the parts library group is present in the saved data.
			data.IDs.Add(id);
		}
	}
}
