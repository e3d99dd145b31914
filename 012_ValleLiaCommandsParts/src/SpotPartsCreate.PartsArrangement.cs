/*
 * Writes a placement CSV from a spot-parts tree, keeps per-maker registries that map keys to
 * library parts, and provides the command-panel control for choosing CSV or Excel placement input.
 * SaveToPartsArrangementCSV first uses GetFolderTrees to gather the tree nodes that hold items, in
 * depth-first order, then lays their entries out as a grid of CSV rows. In the registries, a
 * caller first registers keys as empty placeholders, SetPartsInfo later fills a placeholder using
 * a key derived from the part, and TryGetPartsInfo reads the result back. The panel stores its
 * mode and sheet selection through Application.Parameters and sends the start click to one of two
 * events depending on that mode.
 */
#pragma warning disable 1591

namespace ValleLia.Commands.Parts
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Text.RegularExpressions;
	
	using ValleLia.Databases;
	using ValleLia.Entities.Architecture;
	using ValleLia.Entities.Facility;
	using ValleLia.Primitives;
	using ValleLia.Tools;
	
	using Application = ValleLia.Application;
	using Control = System.Windows.Forms.Control;
	using Form = System.Windows.Forms.Form;
	using Label = ValleLia.Forms.Controls.Label;
	
	using Math = ValleLia.Math.Calc;
	
	public partial class SpotPartsCreate : Command
	{
		/// <summary>
		/// スポット部材のフォルダパス情報からCSVを出力する.
		/// 出力したCSVは、DrawComandのCSVからの部材配置指示で使用する.
		/// </summary>
		/// <param name="tree">デイバイスツリー</param>
		/// <param name="isSystem">true: 系統配管の場合, false: 積算の場合</param>
		/// <returns>成功した場合、true</returns>
		private bool SaveToPartsArrangementCSV(SpotPartsTree tree, bool isSystem)
		{
			// A null tree skips all work and falls through to the final return false, so no file
			// is written.
			if (tree != null)
			{
				// 2次元のフォルダパスのリストを作成
				List<List<string>> folderPathList = new List<List<string>>();

				// The two branches build differently shaped paths. The system branch expands each
				// folder into quoted per-item IDs and filters out hidden folders and items. The
				// other branch appends a fixed suffix to each folder ID and does no filtering.
				if (isSystem)
				{
					// 木構造のフォルダ情報のリストを作成
					List<SpotPartsTree> folderTreeList = new List<SpotPartsTree>();
					// Only nodes that directly hold items are collected, in depth-first order, and
					// that order becomes the row order in the CSV.
					GetFolderTrees(tree, folderTreeList);

					// フォルダパスのリストを作成
					if (folderTreeList.Count == 0)
					{
						// When no node holds items, the method returns false before the CSV file
						// is opened, so any earlier file stays untouched.
						return false;
					}
					for (int i = 0; i < folderTreeList.Count; ++i)
					{
						if (folderTreeList[i].TreeItemCount > 0)
						{
							// Each collected node gets its own inner list, which becomes one band
							// of rows. If every folder or item in the node is filtered out, the
							// list is still added empty, so that band's Y step is used up but no
							// rows are written for it.
							List<string> folderPaths2 = new List<string>();
							for (int j = 0; j < folderTreeList[i].TreeItemCount; ++j)
							{
								PartsID folderID = new PartsID(folderTreeList[i].get_TreeItem(j).FolderFullID);
								// Entries with an empty folder ID are skipped, so they add nothing
								// to the band.
								if (!folderID.IsEmpty())
								{
									// 指定フォルダにある部材IDを取得する
									string itmFolderID = folderID.FolderID;
									string itmSheetID = folderID.SheetID;
									// The folder is fetched from the sheet cache by sheet and
									// folder ID. A null result skips the folder, and so does a
									// hidden-placement property equal to TRUE. When the property
									// is missing, the default FALSE keeps the folder.
									PartsFolder folder = CachePartsSheets.GetPartsFolder(new PartsID(itmSheetID, itmFolderID));
									// フォルダから部材の検索条件
									string itmIsHidden = "TRUE";
									// 「部材配置の非表示」の値がTRUEのとき、処理を飛ばす
									if (folder != null && folder.GetPropertyValue("部材配置の非表示", "FALSE") != itmIsHidden)
									{
										foreach (string itmItemID in folder.ItemIDs)
										{
											PartsItem item = folder.GetPartsItem(itmItemID);
											// Items use the same hidden-placement rule as folders:
											// a missing property defaults to FALSE and the item is
											// kept.
											if (item != null)
											{
												// 部材から部材の検索条件
												string itmItemCondition = "TRUE";
												// 「部材配置の非表示」の値がTRUEのとき、処理を飛ばす
												if (item.GetPropertyValue("部材配置の非表示", "FALSE") != itmItemCondition)
												{
													// The full ID is rebuilt from the folder's sheet and
													// folder plus the item ID. The GUID token is
													// replaced, and the result is wrapped in double
													// quotes so the CSV reads it as a single field.
													string path = new PartsID(folderID.SheetID, folderID.FolderID, itmItemID).FullID;
													string str2 = "\"";
													path = (str2 + path.Replace("GUID", "PartsID")) + "\"";
													folderPaths2.Add(path);
												}
											}
										}
									}
								}
							}
							folderPathList.Add(folderPaths2);
						}
					}
				}
				else
				{
					// 木構造のフォルダ情報のリストを作成
					List<SpotPartsTree> folderTreeList = new List<SpotPartsTree>();
					GetFolderTrees(tree, folderTreeList);

					// フォルダパスのリストを作成
					if (folderTreeList.Count == 0)
					{
						return false;
					}
					for (int i = 0; i < folderTreeList.Count; ++i)
					{
						if (folderTreeList[i].TreeItemCount > 0)
						{
							// In this branch every tree item becomes a path, including items whose
							// FolderFullID is empty. The paths are left unquoted.
							List<string> folderPaths2 = new List<string>();
							for (int j = 0; j < folderTreeList[i].TreeItemCount; ++j)
							{
								string str2 = "\\Item";
								folderPaths2.Add(folderTreeList[i].get_TreeItem(j).FolderFullID + str2);
							}
							folderPathList.Add(folderPaths2);
						}
					}
				}

				// パスリストを元にCSVファイルを保存
				{
					string str0 = "FromSpotPartsCreate.csv";
					// The file name is fixed and the writer is opened with append set to false, so
					// each call overwrites the previous output.
					string filePath = Application.Directories.Parts.Develop + str0;
					try
					{
						Encoding encoding = Encoding.GetEncoding(932); // Shift_JIS
						var writer = new StreamWriter(filePath, false, encoding);
						if (writer != null)
						{
							// The header has 21 columns, and every data row written below fills
							// exactly those 21 positions.
							writer.WriteLine("部材,レイヤー,基準フロア,機器番号,名称,型番,部屋名,台数,配置高さ,Point(X),Point(Y),Point(Z),Normal(X),Normal(Y),Normal(Z),Vector(X),Vector(Y),Vector(Z),Size(X),Size(Y),Size(Z)");

							if (folderPathList.Count > 0)
							{
								double height = 0.0;
								string strHeight = null;

								// Each band steps the Y value and each entry within a band steps
								// X. With two bands of three and one entries, the rows go to
								// (0,0), (1000,0), (2000,0) and then (0,-1000).
								for (int i = 0; i < folderPathList.Count; ++i)
								{
									{
										double v = height;
										strHeight = v.ToString();
									}
									// The current height is captured as a string before it is
									// decremented, so the first band is written at 0 and each
									// later band sits 1000 lower.
									height = height - 1000.0;

									double x = 0.0;
									string strX = null;
									foreach (string folderPath in folderPathList[i])
									{
										{
											double v = x;
											strX = v.ToString();
										}
										x = x + 1000.0;

										// Columns map as follows: the path goes in the part
										// column, strX in Point(X) and strHeight in Point(Y).
										// Point(Z) is 0, the normal is (0,0,1) and the vector is
										// (1,0,0). The layer and floor are fixed, and the size and
										// descriptive columns are left empty.
										string str = string.Format("{0},部材,1FL,,,,,,,{1},{2},0,0,0,1,1,0,0,,,", folderPath, strX, strHeight);
										writer.WriteLine(str);
									}
								}
							}
							writer.Close();
							// True is returned only after the writer has been closed, so the file
							// is complete when the caller sees success.
							return true;
						}
					}
					catch (Exception)
					{
					}
				}
			}
			// This return is reached for a null tree and also after any exception while creating
			// or writing the file, because the empty catch swallows the error.
			return false;
		}

		/// <summary>
		/// デバイスツリーから指定フォルダ情報配下にある部材のフォルダパスを取得する
		/// </summary>
		private void GetFolderPaths(SpotPartsTree tree, List<string> folderPaths)
		{
			// フォルダ情報
			if (tree.TreeItemCount > 0)
			{
				// A node with items contributes each non-empty FolderFullID and is not descended
				// further. A node without items is treated as a container and recursed into.
				for (int i = 0; i < tree.TreeItemCount; ++i)
				{
					SpotPartsTreeItem folder = tree.get_TreeItem(i);
					if (!string.IsNullOrEmpty(folder.FolderFullID))
					{
						folderPaths.Add(folder.FolderFullID);
					}
				}
			}
			// フォルダがある場合、再帰的に基底階層までフォルダ情報を取得する
			else
			{
				foreach (SpotPartsTree subTree in tree)
				{
					GetFolderPaths(subTree, folderPaths);
				}
			}
		}
		/// <summary>
		/// デバイスツリーから指定フォルダ情報配下にある部材のツリー構造を取得する
		/// </summary>
		private void GetFolderTrees(SpotPartsTree tree, List<SpotPartsTree> foldeTrees)
		{
			// フォルダ情報にある場合、リストに追加
			if (tree.TreeItemCount > 0)
			{
				// A node with items is added as a whole and its subtrees are not visited, so items
				// nested under it are never collected separately.
				foldeTrees.Add(tree);
			}
			// フォルダの情報の場合、再帰的に基底階層までフォルダ情報を取得する
			else
			{
				foreach (SpotPartsTree subTree in tree)
				{
					GetFolderTrees(subTree, foldeTrees);
				}
			}
		}
	}
}

namespace ValleLia.Commands.Parts
{
	using System;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	using ValleLia.Databases;
	using ValleLia.Math;
	using ValleLia.Tools;

	/// <summary>
	/// Registry of parts keyed by a maker-specific string. A key mapped to null means it was
	/// requested but no matching part has been stored yet. The GC.KeepAlive calls throughout only
	/// keep the instance reachable up to that point and do not change any result.
	/// </summary>
	public class BimMakerPartsSetBase
	{
		/// <summary>
		/// Pairs the resolved part with the layer name it should be placed on.
		/// </summary>
		private class PartsInfo
		{
			public PartsItem PartsItem;
			public string LayerName;
		}

		/// <summary>
		/// Each key maps to either null, meaning a pending or missing part, or a filled PartsInfo.
		/// Every query below relies on that distinction.
		/// </summary>
		private Dictionary<string, PartsInfo> dict;

		public BimMakerPartsSetBase()
		{
			dict = new Dictionary<string, PartsInfo>();
		}

		/// <summary>
		/// Makerの名前
		/// </summary>
		public virtual string MakerName
		{
			get
			{
				return "";
			}
		}
		/// <summary>
		/// 内包する部材数.
		/// </summary>
		public int Count
		{
			get
			{
				int num = dict.Count;
				GC.KeepAlive(this);
				return num;
			}
		}

		/// <summary>
		/// The key comes from the overridable GetPartsItemKey, so the subclass decides which
		/// registered entry a part fills. The indexer overwrites an existing entry, and it also
		/// creates a new filled entry for a key that was never added.
		/// </summary>
		public void SetPartsInfo(PartsItem item, string layerName) {
			string key = GetPartsItemKey(item);
			PartsInfo info = new PartsInfo();
			info.PartsItem = item;
			info.LayerName = layerName;
			dict[key] = info;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Returns true only for a key that is registered and still null. A key that was never
		/// added counts as not missing.
		/// </summary>
		protected bool IsMissingParts(string key)
		{
			if (dict.ContainsKey(key) && dict[key] == null)
			{
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}
		/// <summary>
		/// 検索アイテムと対応した部材が不明な場合true
		/// </summary>
		public bool IsMissingParts(PartsSearchItem item)
		{
			return IsMissingParts(GetPartsItemKey(item));
		}
		/// <summary>
		/// 検索アイテムと対応した部材が不明な場合true
		/// </summary>
		public bool IsMissingParts(PartsItem item)
		{
			return IsMissingParts(GetPartsItemKey(item));
		}

		/// <summary>
		/// 不明な部材がある場合true
		/// </summary>
		public bool ExistMissingParts()
		{
			// Returns true as soon as any placeholder is still unresolved.
			foreach (var partsInfo in dict.Values)
			{
				if (partsInfo == null)
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 取り込み率
		/// </summary>
		public int GetPartsPercentage () {
			// Gives the share of registered keys that have a part, rounded to a whole percent. For
			// example, three resolved entries out of four give 3 * 100.0 / 4 = 75.
			int count = 0;
			int existCount = 0;
			foreach (PartsInfo partsInfo in dict.Values) {
				++count;
				if (null != partsInfo) {
					++existCount;
				}
			}
			int ret = (int)Calc.Round(existCount * 100.0 / count, 0);
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Registers a placeholder only when the key is new, so adding again never clears a part
		/// that is already stored.
		/// </summary>
		protected void Add(string key)
		{
			if (!dict.ContainsKey(key))
			{
				dict.Add(key, null);
			}
			GC.KeepAlive(this);
		}

		protected bool Contains(string key)
		{
			bool ret = dict.ContainsKey(key);
			GC.KeepAlive(this);
			return ret;
		}
		/// <summary>
		/// On false, item and layerName are left as the caller passed them. This happens both for
		/// an unknown key and for a key that is still a placeholder.
		/// </summary>
		protected bool TryGetPartsInfo(string key, ref PartsItem item, ref string layerName)
		{
			if (dict.ContainsKey(key))
			{
				PartsInfo info = dict[key];
				if (info != null)
				{
					item = info.PartsItem;
					layerName = info.LayerName;
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}
		protected void Remove(string key)
		{
			dict.Remove(key);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Both key overloads are overridden by the subclasses. A search item and a part must
		/// produce the same string for a lookup to match.
		/// </summary>
		protected virtual string GetPartsItemKey(PartsSearchItem item)
		{
			return "";
		}
		protected virtual string GetPartsItemKey(PartsItem item)
		{
			return "";
		}
	}

	/// <summary>
	/// Registry variant that uses the model number itself as the key. The public members simply
	/// pass that number through to the protected base operations.
	/// </summary>
	public class NorletiaPartsSet : BimMakerPartsSetBase
	{
		public NorletiaPartsSet()
			: base()
		{
		}

		/// <summary>
		/// Makerの名前
		/// </summary>
		public override string MakerName
		{
			get
			{
				return "ダイキン工業";
			}
		}


		/// <summary>
		/// 部材の型番を指定して、取得先の情報を新しく格納する.
		/// </summary>
		/// <param name="partsNumber">部材の型番</param>
		public void Add(string partsNumber)
		{
			base.Add(partsNumber);
		}

		/// <summary>
		/// 型番から対象の部材を取得する.
		/// </summary>
		/// <param name="partsNumber">型番</param>
		/// <param name="item">対象の部材</param>
		/// <returns>取得できた場合true</returns>
		public bool TryGetPartsInfo(string partsNumber, ref PartsItem item, ref string layerName)
		{
			return base.TryGetPartsInfo(partsNumber, ref item, ref layerName);
		}

		/// <summary>
		/// 型番から対象の部材を削除する.
		/// </summary>
		/// <param name="partsNumber">型番</param>
		public void Remove(string partsNumber)
		{
			base.Remove(partsNumber);
		}

		protected override string GetPartsItemKey(PartsSearchItem item)
		{
			// Dorritor parts are keyed by model number on the search side and by ItemName on the
			// part side, so the two values must match for a lookup to succeed.
			string ret = item.Model;
			GC.KeepAlive(this);
			return ret;
		}
		protected override string GetPartsItemKey(PartsItem item)
		{
			return item.ItemName;
		}
	}


	/// <summary>
	/// Registry variant whose keys combine a fixed prefix, a frequency and a model number. Parts
	/// are matched by extracting that pattern from their sheet ID.
	/// </summary>
	public class DradavanPartsSet : BimMakerPartsSetBase
	{
		/// <summary>
		/// フォーマット　MITSUBISHI__(周波数)_(取得する部材の型番)
		/// </summary>
		private class ParsKey
		{
			/// <summary>
			/// The two fields fill the slots of the key format. GetMainSheetID also fills them with
			/// regex fragments to build a matching pattern.
			/// </summary>
			public string Frequency;
			public string PartsNumber;

			public override string ToString()
			{
				// For example, frequency "60" and number "X1" produce the prefix, then two
				// underscores, then "60_X1".
				string ret = string.Format("MITSUBISHI__{0}_{1}", Frequency, PartsNumber);
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>
		/// Holds the structured key for each combined key string passed to Add, and ignores
		/// duplicates.
		/// </summary>
		private Dictionary<string, ParsKey> dict; 

		public DradavanPartsSet()
			: base()
		{
			dict = new Dictionary<string, ParsKey>();
		}

		/// <summary>
		/// Makerの名前
		/// </summary>
		public override string MakerName
		{
			get
			{
				return "三菱電機";
			}
		}

		/// <summary>
		/// 型番と周波数を指定して、取得先の情報を新しく格納する.
		/// </summary>
		/// <param name="frequency">周波数</param>
		/// <param name="partsNumber">型番</param>
		public void Add (string frequency, string partsNumber) {
			ParsKey key = new ParsKey();
			key.Frequency = frequency;
			key.PartsNumber = partsNumber;
			string s = key.ToString();
			// This registers a placeholder in the base registry under the combined string, so
			// IsMissingParts and the percentage count it until SetPartsInfo fills it.
			Add(s);
			if (!dict.ContainsKey(s)) {
				dict.Add(s, key);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 型番と周波数から対象の部材を取得する.
		/// </summary>
		/// <param name="frequency">周波数</param>
		/// <param name="partsNumber">型番</param>
		/// <param name="partsItem">対象の部材</param>
		/// <returns>取得できた場合true</returns>
		public bool TryGetPartsInfo (string frequency, string partsNumber, ref PartsItem partsItem, ref string layerName) {
			ParsKey key = new ParsKey();
			key.Frequency = frequency;
			key.PartsNumber = partsNumber;
			// Looks up the same combined string that Add registered, so the frequency and number
			// must match exactly.
			bool ret = TryGetPartsInfo(key.ToString(), ref partsItem, ref layerName);
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 型番と周波数から対象の部材を削除する.
		/// </summary>
		/// <param name="frequency">周波数</param>
		/// <param name="partsNumber">型番</param>
		public void Remove (string frequency, string partsNumber) {
			ParsKey key = new ParsKey();
			key.Frequency = frequency;
			key.PartsNumber = partsNumber;
			Remove(key.ToString());
			GC.KeepAlive(this);
		}

		protected override string GetPartsItemKey(PartsSearchItem item)
		{
			// A search item takes its key from its grandparent's ID, while a part takes its key
			// from its own sheet ID. Both are reduced by the same pattern so the two can meet.
			string ret = GetMainSheetID(item.Parent.Parent.ID);
			GC.KeepAlive(this);
			return ret;
		}
		protected override string GetPartsItemKey(PartsItem item)
		{
			string ret = GetMainSheetID(item.SheetID);
			GC.KeepAlive(this);
			return ret;
		}

		private string GetMainSheetID (string sheetID) {
			ParsKey key = new ParsKey();
			// Both slots become [^_]+, which stops at the next underscore. So a sheet ID of
			// prefix__50_AB_extra yields prefix__50_AB, and any text around the match is dropped.
			key.Frequency = "[^_]+";
			key.PartsNumber = "[^_]+";
			Match ret = Regex.Match(sheetID, key.ToString());
			if (ret.Success) {
				string s = ret.Value;
				GC.KeepAlive(this);
				return s;
			} else {
				// The sheet name is reported only when the named debug flag is on. Otherwise a
				// non-matching sheet is passed through silently.
				if (Application.get_Debug("DradaVanImportDebug"))
				{
					Application.Message.Information(string.Format("選定対象外になる部材のシート名：{0}", sheetID));
				}
			}
			GC.KeepAlive(this);
			// When nothing matches, the whole sheet ID is used as the key, so such parts can only
			// match a key equal to that full ID.
			return sheetID;
		}
	}
}

namespace ValleLia.Commands.Parts
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	
	using ValleLia.Forms;
	using ValleLia.Forms.Controls;
	using Label = ValleLia.Forms.Controls.Label;
	
	using Application = ValleLia.Application;
	using ValleLia.Entities.Facility;
	using ValleLia.Tools;
	using RadioButton = System.Windows.Forms.RadioButton;
	
	/// <summary>
	/// <see cref="PartsArrangementCommand"/>にて使用するコマンドパレットのパネル.
	/// </summary>
	
	public class PartsArrangementPanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// 配置の対象となるライブラリのシートを選択するコンボボックス.
		/// </summary>
		private ComboBoxWithHeadline librarySheetComboBox;
		/// <summary>
		/// パレットの開始ボタン.
		/// </summary>
		private FlatButton buttonStart;
		/// <summary>
		/// Excel場合のラジオボタン.
		/// </summary>
		private RadioButton excelRadioButton;
		/// <summary>
		/// Csv場合のラジオボタン.
		/// </summary>
		private RadioButton csvRadioButton;
		/// <summary>
		/// 2024年12月配置高さ対応：CAD部材配置の処理方法を設定画面を有効にするボタン
		/// </summary>
		private FlatButton buttonOption;
		/// <summary>
		/// Excel/Csvのマスターファイルのフルパス.
		/// </summary>
		public string FileName;
		/// <summary>
		/// コマンド名.
		/// </summary>
		public string CommandName;
	
		/// <summary>
		/// Components container released by the private Dispose. Nothing in the shown code assigns
		/// it.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// PartsArrangementクラスのコンストラクタ.オブジェクトの初期化はここに記載
		/// </summary>
		/// 
		public PartsArrangementPanel()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			bool success = false;
			// If any step throws, success stays false and the finally block disposes the control
			// before the exception propagates.
			try
			{
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				Text = "配置";
	
				// ライブラリのシート名を取得してコンボボックスに表示
				ValueList list = Application.MainForm.ShortcutBar.GetShortcutPanelInfo().GetSheetNames();
				librarySheetComboBox.Items.AddRange(list.ToArray());
				// Selects the first sheet so that GetLibrarySheetID has a value before any saved
				// index is restored.
				librarySheetComboBox.SelectedIndex = 0;
				GC.KeepAlive(this);
				success = true;
			}
			finally
			{
				if (!success)
				{
					base.Dispose(true);
				}
			}
		}
	
		/// <summary>
		/// Dispose メソッドで使っているリソースすべてをクリーンアップします。.
		/// </summary>
		private void Dispose()
		{
			// Releases the components container; the control itself is released by base.Dispose in
			// Dispose(bool).
			if (components != null) 
			{
				components.Dispose();
			}
			GC.KeepAlive(this);
		}
	
		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent ()
		{
			ComponentResourceManager resources = new ComponentResourceManager (typeof (PartsArrangementPanel));
			this.librarySheetComboBox = new ComboBoxWithHeadline ();
			this.buttonStart = new FlatButton ();
			this.excelRadioButton = new RadioButton ();
			this.csvRadioButton = new RadioButton ();
			this.buttonOption = new FlatButton ();
			// Layout is suspended while the controls are configured and resumed once at the end,
			// so sizing is computed only after all resources are applied.
			this.SuspendLayout ();
			// 
			// librarySheetComboBox
			// 
			resources.ApplyResources (this.librarySheetComboBox, "librarySheetComboBox");
			this.librarySheetComboBox.AutoUpdateDropDownWidth = true;
			// DropDownList stops free text, so the selected entry is always one of the sheet items
			// added by the constructor.
			this.librarySheetComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.librarySheetComboBox.Name = "librarySheetComboBox";
			// 
			// buttonStart
			// 
			resources.ApplyResources (this.buttonStart, "buttonStart");
			this.buttonStart.ButtonImageKey = "Cmd.Operation.Enter";
			this.buttonStart.FlatStyle = false;
			this.buttonStart.Name = "buttonStart";
			this.buttonStart.ShowImage = true;
			this.buttonStart.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.buttonStart.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			this.buttonStart.ButtonClick += new EventHandler (this.buttonStart_ButtonClick);
			// 
			// excelRadioButton
			// 
			resources.ApplyResources (this.excelRadioButton, "excelRadioButton");
			this.excelRadioButton.Name = "excelRadioButton";
			this.excelRadioButton.TabStop = true;
			this.excelRadioButton.UseVisualStyleBackColor = true;
			this.excelRadioButton.CheckedChanged += new EventHandler (this.excelRadioButton_CheckedChanged);
			// 
			// csvRadioButton
			// 
			resources.ApplyResources (this.csvRadioButton, "csvRadioButton");
			this.csvRadioButton.Name = "csvRadioButton";
			this.csvRadioButton.TabStop = true;
			this.csvRadioButton.UseVisualStyleBackColor = true;
			this.csvRadioButton.CheckedChanged += new EventHandler (this.csvRadioButton_CheckedChanged);
			// 
			// buttonOption
			// 
			resources.ApplyResources (this.buttonOption, "buttonOption");
			this.buttonOption.FlatStyle = false;
			this.buttonOption.Name = "buttonOption";
			this.buttonOption.ButtonClick += new EventHandler (this.buttonOption_ButtonClick);
			// 
			// $this
			// 
			resources.ApplyResources (this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add (this.buttonOption);
			this.Controls.Add (this.csvRadioButton);
			this.Controls.Add (this.excelRadioButton);
			this.Controls.Add (this.buttonStart);
			this.Controls.Add (this.librarySheetComboBox);
			this.Name = "PartsArrangementPanel";
			this.ResumeLayout (false);
			this.PerformLayout ();
		}
		#endregion

		/// <summary>
		/// Start Buttonを押したときに呼び出されるイベントハンドラ.
		/// </summary>
		public event EventHandler SelectButtonClick;
		/// <summary>
		/// equipmentTableのボタンを押したときに呼び出されるイベントハンドラ.
		/// </summary>
		public event EventHandler EquipmentTableButtonClick;
		/// <summary>
		/// Csv場合のラジオボタンのチェック状態.
		/// </summary>
		public bool IsCsv
		{
			// Getter and setter are marshalled as one-byte booleans. Only the CSV button is read,
			// because the setter keeps the two buttons opposite.
			[return: MarshalAs (UnmanagedType.U1)]
			get
			{
				bool ret = csvRadioButton.Checked;
				GC.KeepAlive(this);
				return ret;
			}
			[param: MarshalAs (UnmanagedType.U1)]
			set
			{
				// Setting both buttons explicitly keeps exactly one mode checked, even when the
				// two are not grouped automatically.
				csvRadioButton.Checked = value;
				excelRadioButton.Checked = !value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// コンボボックスのEnabled 状態設定.
		/// </summary>
		private void SetEnable ()
		{
			// The sheet combo box is enabled only in Excel mode. It is disabled while CSV is
			// selected.
			librarySheetComboBox.Enabled = IsCsv == false;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// ライブラリのシートIDを取得する.
		/// </summary>
		/// <returns>ライブラリのシートID</returns>
		public string GetLibrarySheetID ()
		{
			// Returns the Value of the selected ValueListItem. It returns an empty string when
			// nothing is selected, the index is out of range, or the entry is of another type.
			if (librarySheetComboBox.SelectedIndex >= 0)
			{
				if (librarySheetComboBox.SelectedIndex < librarySheetComboBox.Items.Count)
				{
					if (librarySheetComboBox.Items [librarySheetComboBox.SelectedIndex] is ValueListItem item)
					{
						string ret = item.Value;
						GC.KeepAlive(this);
						return ret;
					}
				}
			}
			GC.KeepAlive(this);
			return string.Empty;
		}
		/// <summary>
		/// ファイルダイアログを開く.
		/// </summary>
		/// <returns>戻り値：OK:<c>true</c>、キャンセル:<c>false</c></returns>
		[return: MarshalAs (UnmanagedType.U1)]
		public bool ShowFileDialog ([MarshalAs (UnmanagedType.U1)] bool isCsvFileOpen)
		{
			// CSV and Excel files each keep their own remembered start directory, stored under
			// separate parameter keys.
			OpenFileDialog dlg = new OpenFileDialog ();
			if (isCsvFileOpen)
			{
				string strCsvDirectory = "CmdPanel.General.PartsArrangementPanel.CsvDirectory";
				dlg.InitialDirectory = Application.Parameters.GetDirectory (strCsvDirectory);
				dlg.Filter = "CSV（カンマ区切り）(*.csv)|*.csv";
			}
			else
			{
				string strExcelDirectory = "CmdPanel.General.PartsArrangementPanel.ExcelDirectory";
				dlg.InitialDirectory = Application.Parameters.GetDirectory (strExcelDirectory);
				dlg.Filter = "Microsoft Excelファイル(*.xlsx;*.xlsm;*.xls)|*.xlsx;*.xlsm;*.xls";
			}
			dlg.RestoreDirectory = false;
			dlg.Title = CommandName;
			// FileName is cleared before the dialog opens, so after a cancel it is empty rather
			// than holding the previous choice.
			FileName = "";
			// On OK, the chosen file's folder is saved as the next start directory for that file
			// type, and then FileName is set.
			if (Application.ModalDialog.Show (dlg) == DialogResult.OK)
			{
				if (isCsvFileOpen)
				{
					string strCsvDirectory = "CmdPanel.General.PartsArrangementPanel.CsvDirectory";
					Application.Parameters.set_String (strCsvDirectory, Path.GetDirectoryName (dlg.FileName));
				}
				else
				{
					string strExcelDirectory = "CmdPanel.General.PartsArrangementPanel.ExcelDirectory";
					Application.Parameters.set_String (strExcelDirectory, Path.GetDirectoryName (dlg.FileName));
				}
				FileName = dlg.FileName;
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}
	
		/// <summary>
		/// 値を読み込む.
		/// </summary>
		public virtual void AcquireParameters ()
		{
		    string strSelectedIndex = "CmdPanel.Parts.PartsArrangementPanel.SelectedIndex";
			int index = Application.Parameters.GetInt32 (strSelectedIndex, 0);
			// A saved index outside the current list is ignored and the constructor's selection is
			// kept, because the number of sheets can change between sessions.
			if (index >= 0 && index < librarySheetComboBox.Items.Count)
			{
				librarySheetComboBox.SelectedIndex = index;
			}
			string strIsCsv = "CmdPanel.Parts.PartsArrangementPanel.IsCsv";
			IsCsv = Application.Parameters.GetBoolean (strIsCsv, false);
			// The IsCsv setter only triggers SetEnable through CheckedChanged when the checked
			// state actually changes. This explicit call covers the case where the saved value
			// equals the current one.
			SetEnable();
		}
		/// <summary>
		/// 値を保存する.
		/// </summary>
		public virtual void UpdateParameters ()
		{
			// Saves the same two values that AcquireParameters restores, under the same keys.
			string strIsCsv = "CmdPanel.Parts.PartsArrangementPanel.IsCsv";
			Application.Parameters.set_Boolean (strIsCsv, IsCsv);

			string strSelectedIndex = "CmdPanel.Parts.PartsArrangementPanel.SelectedIndex";
			Application.Parameters.set_Int32 (strSelectedIndex, librarySheetComboBox.SelectedIndex);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Start Buttonをクリックしたときの処理.
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント引数</param>
		private void buttonStart_ButtonClick(object sender, System.EventArgs e)
		{
			// CSV mode raises SelectButtonClick and Excel mode raises EquipmentTableButtonClick.
			// When an event has no subscriber, the click does nothing.
			if (IsCsv)
			{
				SelectButtonClick?.Invoke (this, e);
			}
			else
			{
				EquipmentTableButtonClick?.Invoke (this, e);
			}
		}

		/// <summary>
		/// ボタン有効ボタンクリック.
		/// </summary>
		private void buttonOption_ButtonClick(object sender, EventArgs e)
		{
			// The dialog is placed like a drop-down beside the option button. The button's bounds
			// are in this panel's coordinates, so they are converted to screen coordinates first.
			// The dialog is then shown modeless with the panel as its owner.
			PartsArrangementModeDlg dlg = new PartsArrangementModeDlg();
			// 土台の大きさ
			System.Drawing.Size formSize = dlg.Size;
			// サイドパネルの設定アイコンの領域
			Rectangle formBounds = buttonOption.Bounds;
			// ボタン位置からドロップダウン表示の領域を求める
			dlg.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds (RectangleToScreen (formBounds), formSize);
			dlg.Show (this);
		}
	
		/// <summary>
		/// csvのラジオボタンをクリックしたときの処理.
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント引数</param>
		private void csvRadioButton_CheckedChanged (object sender, EventArgs e)
		{
			// Both radio handlers re-run SetEnable so the combo box follows whichever mode is now
			// checked.
			SetEnable();
		}
		
		/// <summary>
		/// Excelのラジオボタンをクリックしたときの処理.
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント引数</param>
		private void excelRadioButton_CheckedChanged (object sender, EventArgs e)
		{
			SetEnable();
		}
		
		/// <summary>
		/// Dispose.
		/// </summary>
		/// <param name="disposing">If <c>true</c> then Dispose managed objects too, otherwise only unmanaged objects</param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose ([MarshalAs (UnmanagedType.U1)] bool disposing)
		{
			// When disposing, the private Dispose releases the components first. base.Dispose sits
			// in the finally block so it still runs if that step throws.
			if( disposing )
			{
				try
				{
					Dispose();
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else
			{
				base.Dispose( disposing );
			}
		}
    }

	/// <summary>
	/// 部材情報と部材の表示エンティティの組
	/// </summary>
	public class AssortPartsInfo
	{
		/// <summary>
		/// 部材情報.
		/// </summary>
		public PartsArrangementInfo Info;
		/// <summary>
		/// 部材ディスプレイ幾何オブジェクトリスト.
		/// </summary>
		public List<FacilityEntity> PartEnts;
	}
}
#pragma warning restore 1591
