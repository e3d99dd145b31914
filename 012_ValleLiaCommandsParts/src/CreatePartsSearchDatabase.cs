/*
 * Builds search data for parts catalogues: for each chosen parts directory it loads the parts tree
 * XML and gathers sheet IDs from the named top-level folders. It then writes one search sheet per
 * sheet ID into a search database and renders a PNG preview for each folder under the equipment
 * folder. The command runs without a dialog when a path argument was given at initialisation.
 * Otherwise a dialog selects Japanese, Chinese or English system parts and user parts. Both passes
 * share one rule: an existing search sheet or image is rebuilt only when overwrite is set.
 */
using System;
using System.Drawing;
using System.IO;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
	#region Command

	/// <summary>
	/// 部材検索データベース作成
	/// </summary>
	public class CreatePartsSearchDatabase : Command
	{
		#region Fields

		/// <summary>
		/// Directory taken from the second command argument; null means OnStart asks through the
		/// dialog instead.
		/// </summary>
		private string path = null;

		#endregion Fields

		#region コンストラクタ

		/// <summary>
		/// 部材検索データベース作成クラス
		/// </summary>
		public CreatePartsSearchDatabase()
		{
		}

		#endregion コンストラクタ

		#region メソッド

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="cmd">コマンド名</param>
		/// <param name="args">コマンド引数</param>
		/// <param name="selectEntity">選択オブジェクト</param>
		/// <returns>初期化出来た場合に、true</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Only args[1] is read; with fewer than two arguments path stays null and OnStart
			// falls back to the dialog.
			if (args.Length >= 2)
			{
				this.path = args[1];
			}

			return (true);
		}

		/// <summary>
		/// 開始
		/// </summary>
		/// <remarks>コマンドが実行される時に機能します。</remarks>
		public override void OnStart()
		{
			if (this.path != null)
			{
				// The argument path is always treated as system parts and always overwritten, so
				// existing search sheets and images there are rebuilt.
				CreateSearchPartsSheets(this.path, false, true);

				this.CommandEnd();
			}
			else
			{
				CreatePartsSearchDatabaseDialog dialog = new CreatePartsSearchDatabaseDialog();
				// Any result other than OK ends the command without building anything.
				if (Application.ModalDialog.Show(dialog) != System.Windows.Forms.DialogResult.OK)
				{
					this.CommandEnd();
				}
				else
				{
					//============================================================
					// 国内部材
					//============================================================
					if (dialog.CreateSystemPartsJP == true)
					{
						CreateSearchPartsSheets(Application.Directories.Parts.Program, false, dialog.Overwrite);
					}
					//============================================================
					// 中国語部材
					//============================================================
					if (dialog.CreateSystemPartsCN == true)
					{
						// The directory is derived by swapping the JP segment of the program
						// directory path; if that segment is absent, Replace returns the path
						// unchanged and that same directory is processed again.
						string directory = Application.Directories.Parts.Program.Replace("PartsProgram_JP", "PartsProgram_CN");
						CreateSearchPartsSheets(directory, false, dialog.Overwrite);
					}
					//============================================================
					// 英語部材
					//============================================================
					if (dialog.CreateSystemPartsEN == true)
					{
						string directory = Application.Directories.Parts.Program.Replace("PartsProgram_JP", "PartsProgram_EN");
						CreateSearchPartsSheets(directory, false, dialog.Overwrite);
					}
					//============================================================
					// ユーザ部材
					//============================================================
					if (dialog.CreateUserParts == true)
					{
						CreateSearchPartsSheets(Application.Directories.Parts.Common, true, dialog.Overwrite);
					}

					this.CommandEnd();
				}
			}
		}

		/// <summary>
		/// Runs two passes over one loaded tree: search sheets for every collected sheet ID, then
		/// previews for equipment folders; isUser selects the tree file, the sheet and output
		/// folders and the preview file name pattern.
		/// </summary>
		private void CreateSearchPartsSheets(string path, bool isUser, bool overwrite)
		{
			SpotPartsTree tree = new SpotPartsTree();
			if (isUser == true)
			{
				tree.Load(System.IO.Path.Combine(path, "SpotPartsTreeUser.xml"));
			}
			else
			{
				tree.Load(System.IO.Path.Combine(path, @"Files\SpotPartsTree.xml"));
			}

			// 機器･器具フォルダ内の部材図ID
			System.Collections.Generic.HashSet<string> partsSheetIDs = new System.Collections.Generic.HashSet<string>();
			// The HashSet drops duplicates, so a sheet referenced from several folders is built
			// once; if FindTreeByName returns null, the collector adds nothing.
			this.CollectPartsSheetID(tree.FindTreeByName("機器･器具[部材]"), partsSheetIDs);
			if (isUser == false)
			{
				// ユーザ部材の場合は他のフォルダが存在しません
				this.CollectPartsSheetID(tree.FindTreeByName("配管[部材]"), partsSheetIDs);
				this.CollectPartsSheetID(tree.FindTreeByName("ダクト[部材]"), partsSheetIDs);
				this.CollectPartsSheetID(tree.FindTreeByName("鋼材[部材]"), partsSheetIDs);
				this.CollectPartsSheetID(tree.FindTreeByName("電気[部材]"), partsSheetIDs);
				this.CollectPartsSheetID(tree.FindTreeByName("建築[部材]"), partsSheetIDs);
			}

			//============================================================
			// 検索用図面を作る
			//============================================================
			{
				PartsSheets partsSheets = new PartsSheets();
				if (isUser == true)
				{
					partsSheets.SheetFilePath = System.IO.Path.Combine(path, "SheetsUserParts") + "\\";
				}
				else
				{
					partsSheets.SheetFilePath = System.IO.Path.Combine(path, "Sheets") + "\\";
				}

				PartsSearchDatabase searchDatabase = null;
				if (isUser == true)
				{
					searchDatabase = new PartsSearchDatabase(System.IO.Path.Combine(path, "SheetsUserParts", "SearchSheets"), false);
				}
				else
				{
					searchDatabase = new PartsSearchDatabase(System.IO.Path.Combine(path, "SearchSheets"), false);
				}

				foreach (string sheetID in partsSheetIDs)
				{
					// With overwrite off, sheets already in the search database are skipped; a
					// sheet that cannot be loaded or yields no search sheet is skipped without
					// notice.
					if (overwrite == true || searchDatabase.ExistsSheet(sheetID) == false)
					{
						PartsSheet partsSheet = partsSheets.GetPartsSheet(sheetID);
						if (partsSheet != null)
						{
							PartsSearchSheet searchSheet = partsSheet.CreatePartsSearchSheet(Application.PropertyPartsOrder);
							if (searchSheet != null)
							{
								searchDatabase.Add(searchSheet);
								// Each sheet is saved as soon as it is added rather than in one
								// batch at the end.
								searchDatabase.SaveSheet(searchSheet.ID);
							}
						}
					}
				}
			}

			// 機器･器具フォルダ内のフォルダID
			System.Collections.Generic.HashSet<string> partsFolderIDs = new System.Collections.Generic.HashSet<string>();
			// Previews cover only the equipment folder, even for system parts where sheet IDs came
			// from six folders.
			this.CollectPartsFolderID(tree.FindTreeByName("機器･器具[部材]"), partsFolderIDs);

			//============================================================
			// 三面図プレビューの作成
			//============================================================
			{
				PartsSheets partsSheets = new PartsSheets();
				if (isUser == true)
				{
					partsSheets.SheetFilePath = System.IO.Path.Combine(path, "SheetsUserParts") + "\\";
				}
				else
				{
					partsSheets.SheetFilePath = System.IO.Path.Combine(path, "Sheets") + "\\";
				}

				string imageDirectory = null;
				if (isUser == true)
				{
					imageDirectory = System.IO.Path.Combine(path, "SheetsUserParts", "SearchImages");
				}
				else
				{
					imageDirectory = System.IO.Path.Combine(path, "Images", "Search");
				}

				if (System.IO.Directory.Exists(imageDirectory) == false)
				{
					System.IO.Directory.CreateDirectory(imageDirectory);
				}

				// Every preview is rendered at 150 by 150 pixels on the same fixed background
				// colour.
				System.Drawing.Size size = new System.Drawing.Size(150, 150);
				System.Drawing.Color backColor = System.Drawing.Color.FromArgb(209, 216, 194);

				foreach (string folderFullID in partsFolderIDs)
				{
					PartsID partsFolderID = new PartsID(folderFullID);
					string imagePath = null;
					if (isUser == true)
					{
						imagePath = Path.Combine(imageDirectory, partsFolderID.SheetID + ".png");
					}
					else
					{
						// System previews are named SheetID-FolderID.png, so each folder of a
						// sheet gets its own image; user previews use the sheet ID alone, so
						// folders sharing a sheet ID map to one file.
						imagePath = Path.Combine(imageDirectory, partsFolderID.SheetID + "-" + partsFolderID.FolderID + ".png");
					}
					if (overwrite == true || File.Exists(imagePath) == false)
					{
						PartsFolder partsFolder = partsSheets.GetPartsFolder(partsFolderID);
						if (partsFolder != null)
						{
							string visibleID = null;

							// The preview uses the first item in ItemIDs order whose
							// hidden-placement property is not exactly "TRUE"; the comparison is
							// case-sensitive, and an item that cannot be fetched is passed over.
							foreach (string itemID in partsFolder.ItemIDs)
							{
								PartsItem partsItem = partsFolder.GetPartsItem(itemID);
								if (partsItem != null)
								{
									if (partsItem.GetPropertyValue("部材配置の非表示") != "TRUE")
									{
										visibleID = itemID;
										break;
									}
								}
							}

							// If every item is hidden, no image is written and any existing file
							// is left as it was.
							if (string.IsNullOrEmpty(visibleID) == false)
							{
								PartsItem partsItem = partsFolder.GetPartsItem(visibleID);
								if (partsItem != null)
								{
									Bitmap image = this.CreateShadingPreviewBitmap(partsItem, size, backColor);
									if (image != null)
									{
										image.Save(imagePath, System.Drawing.Imaging.ImageFormat.Png);
									}
								}
							}
						}
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Walks the tree depth-first, adding the sheet ID of every item at each level and
		/// recursing into child trees; a node with a non-empty CtrlClass is skipped together with
		/// its whole subtree.
		/// </summary>
		private void CollectPartsSheetID(SpotPartsTree tree, System.Collections.Generic.HashSet<string> sheetIDs)
		{
			if (tree != null)
			{
				if (string.IsNullOrEmpty(tree.CtrlClass) == false)
				{
					// 「ファイル未登録」
					// 「プロジェクトコード未入力」などのダミーフォルダは無視する
					GC.KeepAlive(this);
				}
				else
				{
					for (int pos = 0; pos < tree.TreeItemCount; pos++)
					{
						sheetIDs.Add(tree.get_TreeItem(pos).SheetID);
					}
					for (int pos = 0; pos < tree.Count; pos++)
					{
						this.CollectPartsSheetID(tree[pos], sheetIDs);
					}
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Same walk and skipping rule as CollectPartsSheetID, but gathers full folder IDs, which
		/// the preview pass splits into sheet and folder parts through PartsID.
		/// </summary>
		private void CollectPartsFolderID(SpotPartsTree tree, System.Collections.Generic.HashSet<string> folderIDs)
		{
			if (tree != null)
			{
				if (string.IsNullOrEmpty(tree.CtrlClass) == false)
				{
					// ｢ファイル未登録」
					// 「プロジェクトコード未入力」などのダミーフォルダは無視する
					GC.KeepAlive(this);
				}
				else
				{
					for (int pos = 0; pos < tree.TreeItemCount; pos++)
					{
						folderIDs.Add(tree.get_TreeItem(pos).FolderFullID);
					}
					for (int pos = 0; pos < tree.Count; pos++)
					{
						this.CollectPartsFolderID(tree[pos], folderIDs);
					}
					GC.KeepAlive(this);
				}
			}
		}

		#endregion メソッド
	}

	#endregion Command
}
