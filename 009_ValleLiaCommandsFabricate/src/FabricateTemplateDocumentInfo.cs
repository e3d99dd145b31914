/*
 * Reads conversion templates, either Excel workbooks or drawing files, and collects the names they
 * use: member attribute keywords, property keys of the form **[table][column], and for Excel the
 * other page variable names as reserved keywords. Each concrete type is built by a static Open
 * that loads the file, creates the instance and calls Initialize, returning null if either step
 * fails. The drawing-based classes chain Initialize through base calls, so the unit-chart subclass
 * reads its block row settings, and the foreign subclass gathers numbering keys from viewports,
 * only after the Template layout check and keyword scans succeed. The unit-chart class can also
 * write its two settings back into its template file.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Databases;
using ValleLia.Math;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// 板金変換テンプレート、または、が板金出力図情報クラスです。
	/// </summary>
	public abstract class TemplateDocumentInfo
	{
		#region メンバ変数

		/// <summary>
		/// パス付きファイル名
		/// </summary>
		protected string filePath = null;

		/// <summary>
		/// 部材属性のキーワードリスト
		/// </summary>
		protected List<string> attributeKeywords = null;

		/// <summary>
		/// 物件情報・図面情報のキーリスト
		/// </summary>
		protected List<string> propertyKeys = null;

		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="filePath">パス付きファイル名</param>
		public TemplateDocumentInfo(string filePath)
		{
			this.filePath = filePath;
			// Both lists start empty and are filled only by Initialize; a second Initialize call
			// appends to them again rather than replacing them.
			attributeKeywords = new List<string>();
			propertyKeys = new List<string>();
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// パス付きファイル名を取得します。
		/// </summary>
		public string FilePath { get { return filePath; } }

		/// <summary>
		/// 部材属性のキーワードリストを取得します。
		/// </summary>
		public List<string> AttributeKeywords { get { return attributeKeywords; } }

		/// <summary>
		/// 物件情報・図面情報のキーリストを取得します。
		/// </summary>
		public List<string> PropertyKeys { get { return propertyKeys; } }

		#endregion

		#region メソッド

		/// <summary>
		/// テンプレート図面ファイルを読み込みます。
		/// </summary>
		/// <param name="filePath">プロジェクトフォルダからの絶対パス付きファイル名</param>
		public static Database LoadDatabase(string filePath)
		{
			// Returns null when the file does not exist, cannot be opened, CompositeLoad reports
			// failure, or any exception is thrown; an exception's message is only written through
			// Message.Debug.
			Database database = null;

			FileStream fileStream = null;
			try
			{
				if (File.Exists(filePath))
				{
					FileInfo fileInfo = new FileInfo(filePath);
					// Opens the file read-only while letting other readers keep it open.
					fileStream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
					if (fileStream != null)
					{
						database = new Database(null);
						if (!database.CompositeLoad(fileStream, "合成図面の読み込み"))
						{
							database = null;
						}
					}
				}   
			}
			catch(Exception ex)
			{
				database = null;
				Message.Debug(ex.Message);
			}
			finally
			{
				// Runs on every path once the stream exists, so it is closed whether loading
				// succeeded, failed or threw; the returned Database itself is left for the caller
				// to close.
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}

			if(database == null)
			{
				return null;
			}

			return database;
		}

		/// <summary>
		/// テンプレート図面情報クラスを表す文字列を返します。
		/// </summary>
		/// <returns>テンプレート図面情報クラスを表す文字列</returns>
		public override string ToString() { return filePath; }
		#endregion
	}

	/// <summary>
	/// 板金変換テンプレートExcelファイル情報クラスです。
	/// </summary>
	public class TemplateExcelFileDocumentInfo : TemplateDocumentInfo
	{
		#region メンバ変数

		/// <summary>
		/// 選択するワークシート名
		/// </summary>
		string sheetName = null;

		/// <summary>
		/// マーキング枠を挿入する際のＸ座標オフセットを取得します。
		/// </summary>
		double markOffsetX = 0;

		/// <summary>
		/// マーキング枠を挿入する際のＹ座標オフセットを取得します。
		/// </summary>
		double markOffsetY = 0;

		/// <summary>
		/// システム予約語のキーワードリスト
		/// </summary>
		List<string> reservedKeywords = null;

		#endregion

		#region コンストラクタ

		/// <summary>
		/// 初期化を処理します。
		/// </summary>
		/// <param name="filePath">パス付きファイル名</param>
		/// <param name="sheetName">選択するワークシート名</param>
		public TemplateExcelFileDocumentInfo(string filePath, string sheetName) : base(filePath)
		{
			this.sheetName = sheetName;
			reservedKeywords = new List<string>();
		}
		#endregion

		#region プロパティ

		/// <summary>
		/// 選択するワークシート名を取得します。
		/// </summary>
		public string SheetName { get { return sheetName; } }

		/// <summary>
		/// システム予約語のキーワードリストを取得します。
		/// </summary>
		public List<string> ReservedKeywords { get { return reservedKeywords; } }

		/// <summary>
		/// マーキング枠を挿入する際のＸ座標オフセットを取得します。
		/// </summary>
		public double MarkOffsetX { get { return markOffsetX; } }

		/// <summary>
		/// マーキング枠を挿入する際のＹ座標オフセットを取得します。
		/// </summary>
		public double MarkOffsetY { get { return markOffsetY; } }

		#endregion

		#region メソッド

		/// <summary>
		/// テンプレート出力情報クラスを表す文字列を返します。
		/// </summary>
		/// <returns>テンプレート出力情報クラスを表す文字列</returns>
		public override string ToString() { return filePath; }

		/// <summary>
		/// 設定ワークシートのマーキング枠サイズを取得します。
		/// </summary>
		/// <param name="excel">Excelレポートコントロール</param>
		public virtual bool Initialize(ExcelReportCtrl excel)
		{
			// マーキング枠サイズの取得。
			excel.SelectSheet("設定");
			string name = excel.GetString("マークオフセットX");
			if(!string.IsNullOrEmpty(name)) markOffsetX = StringConvert.ToDouble(name);
			name = excel.GetString("マークオフセットY");
			if(!string.IsNullOrEmpty(name)) markOffsetY = StringConvert.ToDouble(name);

			int startColNo = 0;
			int startRowNo = 0;
			int endRowNo = 0;
			
			// オートフィルコントロール情報
			System.Drawing.Point posS = excel.GetCellPos("入力項目名S");
			// The start marker's column is the column holding the keywords, and its row is the
			// first row scanned.
			startColNo = posS.X;
			startRowNo = posS.Y;
			System.Drawing.Point posE = excel.GetCellPos("入力項目名E");
			endRowNo = posE.Y;

			// A negative column is treated as a missing start marker, and initialization fails
			// before any keyword is read.
			if(startColNo < 0)
			{
				GC.KeepAlive(this);
				return false;
			}

			// Without a usable end row the scan stops at row 20 inclusive: a start at row 3 reads
			// rows 3 to 20, and a start below row 20 reads nothing.
			if(endRowNo < 0) endRowNo = 20;
			
			// 部材属性キーワードリストの作成。
			for(int rowNo = startRowNo; rowNo <= endRowNo; rowNo++)
			{
				name = excel.GetString(startColNo, rowNo);
				if(!string.IsNullOrEmpty(name))
				{
					// Each non-empty cell becomes a keyword with a "**" prefix, so a cell Width
					// gives **Width; empty cells are skipped without ending the scan.
					attributeKeywords.Add("**" + excel.GetString(startColNo, rowNo));
				}
			}
			// The settings sheet is closed before the output sheet named by sheetName is selected.
			excel.CloseSheet();

			// 出力先ワークシートを選択する。
			excel.SelectSheet(sheetName, "1-999");

			// 問い合わせワークシート内１ページ分のテンプレート変数の作成
			List<string> names = excel.GetPageVarNames();
			// Each page variable lands in at most one list: a **[table][column] name with IDs in
			// Application.PropertyInfos becomes a property key, a name not matching the pattern
			// and not already an attribute keyword becomes reserved, and a pattern match without
			// IDs is dropped.
			foreach(string getName in names)
			{
				
				string[] formats = null;
				if(TemplateUtility.TryGetPropertyNameFormat(getName, ref formats))
				{
					string tableName = formats[1];
					string columnName = formats[2];
					var ids = Application.PropertyInfos.GetIDs(tableName, columnName);
					if(ids.Count > 0)
					{
						// The pattern's trailing digits are dropped, so **[T][C]1 and **[T][C]2
						// both add **[T][C] and the list can hold duplicates.
						string propertyKey = "**" + "[" + tableName + "]" + "[" + columnName + "]";
						propertyKeys.Add(propertyKey);
					}
				}
				else if(!attributeKeywords.Contains(getName))
				{
					reservedKeywords.Add(getName);
				}
			}

			GC.KeepAlive(this);

			return true;
		}

		/// <summary>
		/// ワークシートのテンプレート情報を取得します。
		/// </summary>
		/// <param name="commandType">板金テンプレートコマンドタイプ</param>
		/// <param name="filePath">パス付き変換テンプレートファイル名</param>
		public static TemplateExcelFileDocumentInfo Open(FabricateTemplateCommandType commandType, string filePath)
		{
			// Returns null when the workbook cannot be opened or Initialize fails, for example
			// when the settings sheet has no usable start marker.
			ExcelReportCtrl excel = ExcelReportCtrl.OpenFile(filePath);
			if(excel == null) return null;

			TemplateExcelFileDocumentInfo documentInfo	= new TemplateExcelFileDocumentInfo(filePath, GetSelectSheetName(commandType));

			if(!documentInfo.Initialize(excel)) return null;

			return documentInfo;
		}
		
		/// <summary>
		/// 選択するワークシート名を返します。
		/// </summary>
		/// <param name="commandType">板金テンプレートコマンドタイプ</param>
		public static string GetSelectSheetName
		(FabricateTemplateCommandType commandType)
		{
			// Command types without a case, such as the chart types, get string.Empty.
			switch(commandType)
			{
				case FabricateTemplateCommandType.PipeMaterialList :
				case FabricateTemplateCommandType.SpiralDuctMaterialList :
                    return "加工集計表";

				case FabricateTemplateCommandType.DuctFlangeList	:
					return "リスト";

				case FabricateTemplateCommandType.DuctStraightList	:
				case FabricateTemplateCommandType.SpiralDuctStraightList:
					return "直管リスト";

				case FabricateTemplateCommandType.SpiralDuctJointList	:
					return "継手リスト";

				case FabricateTemplateCommandType.FlexibleDuctList	:
					return "フレキシブルダクトリスト";
			}

			return string.Empty;

		}
		#endregion
	}

	/// <summary>
	/// 板金出力図情報クラスです。
	/// </summary>
	public abstract class TemplateRebroDocumentInfo : TemplateDocumentInfo
	{
		#region コンストラクタ

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="filePath">パス付きファイル名</param>
		public TemplateRebroDocumentInfo(string filePath) : base(filePath)
		{
		}

		#endregion

		#region メソッド

		/// <summary>
		/// テンプレート出力情報クラスを表す文字列を返します。
		/// </summary>
		/// <returns>テンプレート出力情報クラスを表す文字列</returns>
		public override string ToString() { return filePath; }

		/// <summary>
		/// 板金出力図の初期化を処理します。
		/// </summary>
		/// <param name="database">対象図面データベースクラスのインスタンス</param>
		public virtual bool Initialize(Database database)
		{
			// Initialization fails unless the drawing has at least one Layout and one of them is
			// named Template.
			DbEntities containeres = database.FindEntities(typeof(Layout));
			if(containeres.Count == 0)
			{
				GC.KeepAlive(this);
				return false;
			}

			// ２．部材属性キーワードリストの収集。
			Layout usedLayout = null;
			foreach(Layout layout in containeres.Values)
			{
				if(layout.Name == "Template")
				{
					usedLayout = layout;
					break;
				}
			}
			if(usedLayout == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			// The keyword scans below query the whole database for Text entities.
			DbEntities  entities = database.FindEntities(typeof(Text));
			Text textEntity;
			int  len = "***".Length;
			foreach(Entity entity in entities.Values)
			{
				textEntity = (Text)entity;
				// Keeps texts that start with *** and have something after it, storing the whole
				// string with its prefix: ***Size is added as is, while a bare *** is skipped.
				if(textEntity.StringFormat.StartsWith("***") && !string.IsNullOrEmpty(textEntity.StringFormat.Substring(len)))
				{
					attributeKeywords.Add(textEntity.StringFormat);
				}
			}

			// ３．技データーリストの収集
			
			Regex regex = new Regex("^\\*\\*\\[(.+)\\]\\[(.+)\\]([0-9]*)$");
			string[] formats = null;
			foreach(Text text in entities.Values)
			{
				formats = null;
				if(TemplateUtility.TryGetPropertyNameFormat(regex, text.StringFormat, ref formats))
				{
					string strName = formats[1];
					string strValue = formats[2];
					// Unlike the Excel path, no PropertyInfos lookup is made, and the trailing
					// digits are dropped, so **[T][C]1 and **[T][C]2 both add **[T][C].
					string propertyKey = "**" + "[" + strName + "]" + "[" + strValue + "]";
					propertyKeys.Add(propertyKey);
				}
			}

			GC.KeepAlive(this);
			return true;
		}
		#endregion
	}

	/// <summary>
	/// 板金出力図の図情報クラスです。
	/// </summary>
	public partial class TemplateRebroFileDocumentInfo : TemplateRebroDocumentInfo
	{
		#region コンストラクタ

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="filePath">パス付きファイル名</param>
		public TemplateRebroFileDocumentInfo(string filePath) : base(filePath)
		{
		}

		#endregion

		#region メソッド

		/// <summary>
		/// 板金出力図の図面情報を取得します。
		/// </summary>
		/// <param name="commandType">板金テンプレートコマンドタイプ</param>
		/// <param name="filePath">パス付き変換テンプレートファイル名</param>
		public static TemplateRebroFileDocumentInfo Open(FabricateTemplateCommandType commandType, string filePath)
		{
			TemplateRebroFileDocumentInfo documentInfo;
			// The database is loaded before the class is chosen, so a file that fails to load
			// returns null for every command type.
			Database database = TemplateDocumentInfo.LoadDatabase(filePath);
			if(database == null) return null;

			// Only the two chart types get TemplateUnitChartRebroFileDocumentInfo, which also
			// reads the row settings; all other types use this class.
			switch (commandType)
			{
				case FabricateTemplateCommandType.PipeUnitChart:
                    documentInfo = new TemplateUnitChartRebroFileDocumentInfo(filePath);
					break;
				case FabricateTemplateCommandType.SpiralDuctPrefabChart:
					documentInfo = new TemplateUnitChartRebroFileDocumentInfo(filePath);
					break;
				default:
					documentInfo = new TemplateRebroFileDocumentInfo(filePath);
					break;
			}

			bool result = documentInfo.Initialize(database);
			// The database is closed whether or not Initialize succeeded, so a document info keeps
			// only the collected strings and settings.
			database.Close();
			if(!result) return null;
			return documentInfo;
		}
		#endregion
	}

	/// <summary>
	/// ユニット図面詳細設定を含む板金出力図の図情報クラスです。
	/// </summary>
	public partial class TemplateUnitChartRebroFileDocumentInfo : TemplateRebroFileDocumentInfo
	{
		#region メンバ変数

		/// <summary>
		/// ブロック図の最大行数
		/// </summary>
		int blockRowCount = 0;

		/// <summary>
		/// １行の高さ
		/// </summary>
		double rowHeight = 6;

		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="filePath">パス付きファイル名</param>
		public TemplateUnitChartRebroFileDocumentInfo(string filePath) : base(filePath)
		{
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// ブロック図の最大行数を取得します。
		/// </summary>
		public int BlockRowCount{ get{ return blockRowCount; } }

		/// <summary>
		/// １行の高さを取得します。
		/// </summary>
		public double RowHeight { get { return rowHeight; } }

		#endregion

		#region メソッド

		/// <summary>
		/// 板金出力図の初期化を処理します。
		/// </summary>
		/// <param name="database">対象図面データベースクラスのインスタンス</param>
		public override bool Initialize(Database database)
		{
			if(!base.Initialize(database))
			{
				return false;
			}

			string tag = "UnitChartBlockRowCount";
			// Both settings are read from the drawing's Settings with 0 and 6.0 passed in, the
			// same values the fields start with.
			blockRowCount = database.Settings.GetInt32(tag, 0);
			tag ="UnitChartRowHeight";
			rowHeight = database.Settings.GetDouble(tag,6.0);


			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// テンプレード詳細情報を設定します。
		/// </summary>
		/// <param name="blockRowCount">ブロック図の最大行数</param>
		/// <param name="rowHeight">１行の高さ</param>
		public void SetUnitChartDetailAttribute(int blockRowCount, double rowHeight)
		{
			// Only updates the fields; nothing reaches the file until Save is called.
			this.blockRowCount = blockRowCount;
			this.rowHeight = rowHeight;
		}

		/// <summary>
		/// 図情報をテンプレート図面へ保存します。
		/// </summary>
		public void Save()
		{
			// Save reloads the template from disk instead of keeping a database open, writes the
			// two settings into it and rewrites the whole file; if loading fails it returns
			// without any message.
			Database database = TemplateDocumentInfo.LoadDatabase(filePath);
			if (database == null)
			{
				GC.KeepAlive(this);
				return;
			}

			SaveToTemplate(database);

			try
			{
				// FileMode.Truncate requires the file to exist and empties it first; an I/O failure
				// is reported as an error message, not thrown.
				FileStream fl = new FileStream(filePath, FileMode.Truncate);
				database.Save(fl, filePath, null);
				fl.Close();
			}
			catch(Exception ex)
			{
				Message.Error("基となるテンプレートをコピーすることができませんでした。(" + ex.Message + ") " + filePath);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図情報をテンプレート図面へ保存します。
		/// </summary>
		/// <param name="loadDatabase">ロードされた対象図面</param>
		protected virtual void SaveToTemplate(Database loadDatabase)
		{
			// テンプレート図面用ユニット図面詳細設定を取得
			string tag = "UnitChartBlockRowCount";
			// Uses the same tags Initialize reads, so a saved value is what the next Open picks
			// up.
			loadDatabase.Settings.set_Int32(tag, blockRowCount);
			tag = "UnitChartRowHeight";
			loadDatabase.Settings.set_Double(tag, rowHeight);

			GC.KeepAlive(this);
		}
		#endregion
	}

	/// <summary>
	/// 事前集計情報を含む板金出力図の図情報クラスです。
	/// </summary>
	public partial class TemplateForeignDocumentInfo : TemplateUnitChartRebroFileDocumentInfo
	{
		#region メンバ変数

		/// <summary>
		/// 存在する出力メモ範囲キーハッシュセット
		/// </summary>
		HashSet<NumberingKey> existNumberingKeySet = null;

		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="filePath">パス付きファイル名</param>
		public TemplateForeignDocumentInfo(string filePath) : base(filePath)
		{
			// Initialize adds the keys of the document's numbered viewports to this set.
			existNumberingKeySet = new HashSet<NumberingKey>();
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// 存在する出力メモ範囲キーハッシュセットを取得します。
		/// </summary>
		public HashSet<NumberingKey> ExistNumberingKeySet
		{
			get{ return existNumberingKeySet; }
		}

		/// <summary>
		/// ソートされた存在するメモ範囲キーを取得します。
		/// </summary>
		public IList<NumberingKey> SortedExistNumberingKeys
		{
			get
			{
				List<NumberingKey> numberingKeys = new List<NumberingKey>();
				// Copies the set and sorts with NumberingKey's own ordering; each get builds a new
				// list, so callers can change it without touching the set.
				foreach(NumberingKey key in existNumberingKeySet)
				{
					numberingKeys.Add(key);
				}

				numberingKeys.Sort();
				GC.KeepAlive(this);
				return numberingKeys;

			}
		}

		#endregion

		#region メソッド

		/// <summary>
		/// 指定された出力メモ範囲キーの加工材図が存在するか問い合わせます。
		/// </summary>
		/// <param name="numberingKey">出力メモ範囲キー</param>
		/// <returns>存在する場合、true</returns>
		public bool ContainsNumberingKey(NumberingKey numberingKey)
		{
			bool result = existNumberingKeySet.Contains(numberingKey);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 板金出力図の初期化を処理します。
		/// </summary>
		/// <param name="database">対象図面データベースクラスのインスタンス</param>
		public override bool Initialize(Database database)
		{
			// Runs the Template layout check, keyword scans and row settings first; a document
			// failing them adds no keys.
			if(!base.Initialize(database)) return false;

			// テンプレード詳細情報を取得
			Dictionary<string,string> templateDetails = new Dictionary<string,string>();

			DbEntities viewports = database.FindEntities(typeof(Viewport));
			NumberingKey numberingKey;
			foreach(Viewport viewport in viewports.Values)
			{
				// Viewports with an empty name or the name Template are skipped, names
				// NumberingKey.Parse turns into null are ignored, and the set drops duplicate
				// keys.
				if(!string.IsNullOrEmpty(viewport.Name))
				{
					if(viewport.Name != "Template")
					{
						numberingKey = NumberingKey.Parse(viewport.Name);
						if(numberingKey != null)
						{
							existNumberingKeySet.Add(numberingKey);
						}
					}
				}
			}

			GC.KeepAlive(this);
			return true;
		}
		#endregion
	}

	/// <summary>
	/// 事前集計情報コレクションクラスです。
	/// </summary>
	public class TemplateForeignDocumentInfos : IEnumerable
	{
		#region メンバ変数

		/// <summary>
		/// 事前集計情報リスト
		/// </summary>
		List<TemplateForeignDocumentInfo> infos = null;

		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public TemplateForeignDocumentInfos()
		{
			infos = new List<TemplateForeignDocumentInfo>();
		}

		#endregion

		#region メソッド

		/// <summary>
		/// 列挙子を取得します。
		/// </summary>
		/// <returns>列挙子</returns>
		public virtual System.Collections.IEnumerator GetEnumerator()
		{
			// Enumerates the list in the order documents were added.
			IEnumerator enumerator = infos.GetEnumerator();
			GC.KeepAlive(this);
			return enumerator;
		}

		/// <summary>
		/// 事前集計情報を追加します。
		/// </summary>
		/// <param name="documentInfo">事前集計情報</param>
		public void AddDocumentInfo(TemplateForeignDocumentInfo documentInfo)
		{
			infos.Add(documentInfo);
			GC.KeepAlive(this);
		}
		#endregion
	}
}
