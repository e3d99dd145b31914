/*
 * Loads lookup tables for makers, categories, item info, units and extensions from either an
 * Access database or a set of Shift-JIS CSV files, then answers name and code queries against
 * them. Both loaders fill the same dictionary fields, and every lookup method reads those fields,
 * so a load must succeed before any query. Category codes are 14-digit strings read as five
 * segments of 2-2-3-4-3 digits. A parent level's key is formed by keeping a prefix and padding it
 * with zeros. Full item IDs pack an info ID, optional extension IDs and an optional unit ID into
 * one string, which DivideInfo splits apart and CreateInfoString builds back up.
 */
namespace ValleLia.Tools
{
	using ValleLia.Math;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.OleDb;
	using System.Text;
	using System.IO;

	/// <summary>
	/// Holds the loaded tables plus two lazily built caches; none of the lookups check for an
	/// unloaded table, so each one needs a prior successful LoadMDB or LoadCSV.
	/// </summary>
	public class StemTable
	{
		Dictionary<string, string> makerTable;  //メーカーマスターファイル(MakerCode→MakerName)
		Dictionary<string, string> categoryTable; //分類マスターファイル(CategoryCode→CategoryName)
		/// <summary>
		/// Only LoadCSV fills this table, so every category lookup checks it for null and consults
		/// it only after categoryTable has no match.
		/// </summary>
		Dictionary<string, string> categoryTable8;  //分類マスターファイル(CategoryCode→CategoryName)
		Dictionary<string, StemInfoData> infoTable;   //情報マスターファイル(ItemID→StemInfoData)
		Dictionary<string, StemUnitData> unitTable;   //単位マスターファイル(UnitID→StemUnitData)
		Dictionary<string, string> extensionTable;  //補足情報マスターファイル(ExtensionID→ExtensionName)
		/// <summary>
		/// Keys are "middle|small|detail"; the dictionary is created on first use, and no member of
		/// this class ever clears it.
		/// </summary>
		Dictionary<string, string> cacheCategoryCode; //検索した分類コードをキャッシュし、2回目以降はキャッシュから検索する。
		/// <summary>
		/// Built on the first GetCategoryValueList call and reused after that; LoadCSV sets it back
		/// to null so the list is rebuilt from the new categories.
		/// </summary>
		ValueList categoryValueList;  //分類リスト検索用のキャッシュ

		/// <summary>
		/// MDBファイルから読み込みます。
		/// </summary>
		/// <param name="filename">MDBファイル名</param>
		public bool LoadMDB(string filename)
		{
			// A missing file returns false before any table is touched, so tables from an earlier
			// load stay in place.
			if (!File.Exists(filename))
				return false;

			// One DataSet is reused for all five queries; the unnamed Fill calls read into
			// Tables[0] each time.
			DataSet dataSet = new DataSet();
            OleDbConnection conn = null;
            OleDbDataAdapter oleDaA;	//MakerMaster
            OleDbDataAdapter oleDaB;	//CategoryMaster
            OleDbDataAdapter oleDaC;	//InfoMaster
            OleDbDataAdapter oleDaD;	//UnitTbl
            OleDbDataAdapter oleDaE;	//Extension

			try
			{
                // Uses the Jet 4.0 OLE DB provider. A failure while opening closes whatever
                // connection object exists and returns false without changing any table.
                conn = new OleDbConnection("provider=Microsoft.Jet.OLEDB.4.0;data source=" + filename);
				conn.Open();
			}
			catch (System.Exception)
			{
				if (conn !=null)
				{
					conn.Close(); 
				}
				return false;
			}

			try
			{

				//メーカーマスタ
                oleDaA = new OleDbDataAdapter("select * from MAKERTBL", conn);
                // Each block below replaces its dictionary only when the DataSet holds a table.
                // Dictionary.Add throws on a duplicate key, and the catch then turns that into a
                // false result.
                oleDaA.Fill(dataSet);
				if (dataSet.Tables != null && dataSet.Tables.Count > 0)
				{
                    DataTable listTable = dataSet.Tables[0];
					makerTable = new Dictionary<string, string>();

                    foreach (DataRow row in listTable.Rows)
                    {
						makerTable.Add(row["MAKERCODE"].ToString(), row["MAKERNAME"].ToString());
					}

				}
				// Clearing the rows here keeps the next query's rows apart from this one's,
				// because the following Fill writes into the same Tables[0].
				dataSet.Clear();

				//分類マスタ
                oleDaB = new OleDbDataAdapter("select * from CATEGORYTBL", conn);
                oleDaB.Fill(dataSet);
				if (dataSet.Tables != null && dataSet.Tables.Count > 0)
				{
                    DataTable listTable = dataSet.Tables[0];
					categoryTable = new Dictionary<string, string>();

                    foreach (DataRow row in listTable.Rows)
                    {
						// The category name is the middle, small and detail columns joined with no
						// separator, keyed by the 14-digit category code.
						string categoryName = row["TYUBUN"].ToString() + row["SYOUBUN"].ToString() + row["SAIBUN"].ToString();

						categoryTable.Add(row["CGRYCODE"].ToString(), categoryName);
					}
				}

				dataSet.Clear();

				//情報マスタ
                oleDaC = new OleDbDataAdapter("select * from INFOTBL", conn);
                oleDaC.Fill(dataSet);
				if (dataSet.Tables != null && dataSet.Tables.Count > 0)
				{
                    DataTable listTable = dataSet.Tables[0];
					infoTable = new Dictionary<string, StemInfoData>();

                    foreach (DataRow row in listTable.Rows)
                    {
						// The constructor arguments follow the column order ITEM, DIVISION_I,
						// LINKCODE; LoadCSV passes its CSV columns in the same order.
						infoTable.Add(row["ITEMID"].ToString(), new StemInfoData(row["ITEM"].ToString(), row["DIVISION_I"].ToString(), row["LINKCODE"].ToString()));
					}
				}

				dataSet.Clear();

				//単位マスタ
                oleDaD = new OleDbDataAdapter("select * from UNITTBL", conn);
                oleDaD.Fill(dataSet);
				if (dataSet.Tables != null && dataSet.Tables.Count > 0)
				{
                    DataTable listTable = dataSet.Tables[0];
					unitTable = new Dictionary<string, StemUnitData>();

                    foreach (DataRow row in listTable.Rows)
                    {
						unitTable.Add(row["UNITID"].ToString(), new StemUnitData(row["INDICATION"].ToString(), row["LINKCODE"].ToString()));
					}
				}

				dataSet.Clear();

                //補足情報マスタ
                oleDaE = new OleDbDataAdapter("select * from EXTENSIONTBL", conn);
                oleDaE.Fill(dataSet);
				if (dataSet.Tables != null && dataSet.Tables.Count > 0)
				{
                    DataTable listTable = dataSet.Tables[0];
					extensionTable = new Dictionary<string, string>();

                    foreach (DataRow row in listTable.Rows)
                    {
						// The extension's display name comes from the CONTENTSID column.
						extensionTable.Add(row["EXTENSIONID"].ToString(), row["CONTENTSID"].ToString());
					}
				}

			}
			catch (System.Exception)
			{
				// Any failure part way through returns false, but tables already rebuilt keep
				// their new contents while later ones keep their earlier contents.
				return false;
			}
			finally
			{
				// This runs on success and on failure, so the connection opened above is closed on
				// both paths.
				conn.Close();
			}
			return true;
		}

		/// <summary>
		/// ＣＳＶファイルから読み込みます。
		/// </summary>
		/// <param name="folder">ＣＳＶフォルダ</param>
		public bool LoadCSV(string folder)
		{
			string line;
			string[] words;
			string[] infoStrs;
			string[] unitStrs;
			string[] extensionStrs;

			try
			{
				//文字コードをシフトＪＩＳ(932)に指定 
				Encoding enc = Encoding.GetEncoding(932);

				// Each table is recreated just before its file is read. If an exception stops the
				// load, earlier tables hold new data and the later ones stay as they were.
				makerTable = new Dictionary<string, string>();
				// The folder string is joined directly to the file name, so it must end with a
				// path separator; every line, including the first, is read as data.
				TextReader reader = new StreamReader(folder + "StemMaker.csv", enc);

				line = reader.ReadLine(); // これで1行読める
				while (line != null)      // Nullになったら終了
				{
					// Fields are split on every comma and only then stripped of surrounding quotes
					// by TrimCSV, so a quoted value that contains a comma still splits.
					words = line.Split(',');
					makerTable.Add(TrimCSV(words[0]), TrimCSV(words[1]));
					line = reader.ReadLine();
				}
				reader.Close();

				categoryTable = new Dictionary<string, string>();
				this.categoryValueList = null;
				reader = new StreamReader(folder + "StemCategory.csv", enc);

				line = reader.ReadLine(); // これで1行読める
				while (line != null)      // Nullになったら終了
				{
					string[] str = line.Split(',');
					// Rows with 8 or more fields join columns 4 to 7 into the name, and rows with
					// exactly 7 fields join columns 4 to 6. Shorter rows are skipped. Add makes a
					// duplicate code fail the whole load.
					if(str.Length>7)
						categoryTable.Add(TrimCSV(str[0]), TrimCSV(str[4]) + TrimCSV(str[5]) + TrimCSV(str[6]) + TrimCSV(str[7]));
					else if(str.Length>6)
						categoryTable.Add(TrimCSV(str[0]), TrimCSV(str[4]) + TrimCSV(str[5]) + TrimCSV(str[6]));
					line = reader.ReadLine();
				}
				reader.Close();

				categoryTable8 = new Dictionary<string, string>();
				reader = new StreamReader(folder + "StemCategory8.csv", enc);

				line = reader.ReadLine();
				while (line != null) 
				{
					string[] str = line.Split(',');
					// Unlike categoryTable, this table uses the indexer, so a repeated code
					// overwrites the earlier row instead of failing the load.
					if(str.Length>7)
						categoryTable8[TrimCSV(str[0])] = TrimCSV(str[4]) + TrimCSV(str[5]) + TrimCSV(str[6]) + TrimCSV(str[7]);
					else if(str.Length>6)
						categoryTable8[TrimCSV(str[0])] = TrimCSV(str[4]) + TrimCSV(str[5]) + TrimCSV(str[6]);
					line = reader.ReadLine();
				}
				reader.Close();

				infoTable = new Dictionary<string, StemInfoData>();
				reader = new StreamReader(folder + "StemInfo.csv", enc);

				line = reader.ReadLine();
				while (line != null)
				{
					infoStrs = line.Split(',');
					// Column 3 is the key; columns 2, 1 and 4 fill the same constructor slots that
					// ITEM, DIVISION_I and LINKCODE fill in LoadMDB.
					infoTable.Add(TrimCSV(infoStrs[3]), new StemInfoData(TrimCSV(infoStrs[2]), TrimCSV(infoStrs[1]), TrimCSV(infoStrs[4])));
					line = reader.ReadLine();
				}

				reader.Close();

				unitTable = new Dictionary<string, StemUnitData>();
				reader = new StreamReader(folder + "StemUnit.csv", enc);

				line = reader.ReadLine();
				while (line != null)
				{
					unitStrs = line.Split(',');
					// Column 0 is the unit ID, and columns 1 and 2 go to StemUnitData in the same
					// order as INDICATION and LINKCODE.
					unitTable.Add(TrimCSV(unitStrs[0]), new StemUnitData(TrimCSV(unitStrs[1]), TrimCSV(unitStrs[2])));
					line = reader.ReadLine();
				}

				reader.Close();

				extensionTable = new Dictionary<string, string>();
				reader = new StreamReader(folder + "StemExtension.csv", enc);

				line = reader.ReadLine();
				while (line != null)
				{
					extensionStrs = line.Split(',');
					// Column 0 is the extension ID and column 2 is its display name; column 1 is
					// not read.
					extensionTable.Add(TrimCSV(extensionStrs[0]), TrimCSV(extensionStrs[2]));
					line = reader.ReadLine();
				}

				reader.Close();

			}
			catch (System.Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// メーカーコードからメーカー名称を取得します
		/// </summary>
		/// <param name="makerCode">メーカーコード</param>
		/// <returns>メーカー名称（見つからなければNull）</returns>
		public string GetMakerName(string makerCode)
		{
			// Null or empty input returns null without touching the table; any other code needs
			// makerTable to exist, which only a load creates.
			if (String.IsNullOrEmpty(makerCode))
				return null;

			if (makerTable.ContainsKey(makerCode))
				return makerTable[makerCode];
			else
				return null;

		}

		/// <summary>
		/// Maps an equipment name to a group key by exact, case-sensitive string equality. Several
		/// names share one key, for example both "ボイラー" and "冷凍機" give "Generator". Null or any
		/// unlisted name falls through to "Etc".
		/// </summary>
		public string GetAggregateGroupKey(string name)
		{
			string key = "Etc";
			if (name == "ボイラー")
				key = "Generator";
			else if (name == "冷凍機")
				key = "Generator";
			else if (name == "冷却塔")
				key = "CoolingTower";
			else if (name == "ポンプ")
				key = "Pump";
			else if (name == "送風機")
				key = "Fan";
			else if (name == "空調機")
				key = "AHU";
			else if (name == "暖房機")
				key = "AHU";
			else if (name == "乾燥機")
				key = "AHU";
			else if (name == "コイル")
				key = "AHU";
			else if (name == "ヒーター")
				key = "AHU";
			else if (name == "熱交換器")
				key = "Generator";
			else if (name == "加湿器")
				key = "AHU";
			else if (name == "エアフィルター")
				key = "AHU";
			else if (name == "クリーンルーム機器")
				key = "AHU";
			else if (name == "湯沸器・給湯暖房機")
				key = "Generator";
			else if (name == "製缶類・ヘッダー")
				key = "Tank";
			else if (name == "水処理装置")
				key = "Filtration";
			else if (name == "水槽類")
				key = "Tank";
			else if (name == "その他空調機器")
				key = "AHU";
			else if (name == "プロパンガス器具")
				key = "GasParts";
			else if (name == "衛生器具")
				key = "Sanitary";
			else if (name == "浄化槽設備")
				key = "Tank";
			else if (name == "都市ガス設備")
				key = "GasParts";
			else if (name == "消火設備")
				key = "FireParts";
			else if (name == "厨房器具設備")
				key = "AHU";
			else if (name == "中水濾過設備")
				key = "Filtration";
			else if (name == "その他特殊設備")
				key = "Etc";
			else if (name == "配電機器")
				key = "Switchboard";
			else if (name == "照明器具")
				key = "Luminaire";
			else if (name == "通信機器")
				key = "ElectricalAppliances";
			else if (name == "防災機器")
				key = "FireAlarmSystem";
			else if (name == "外線・接地")
				key = "Etc";
			else if (name == "電気設備その他")
				key = "Etc";
			else if (name == "管路材・ダクト（電気）")
				key = "ElectricalAppliances";
			return key;
		}

		/// <summary>
		/// 分類コードから分類名称を取得します
		/// ツリーパスが指定されていればそれを分割して返し、なければ中分類、小分類、細分類を返します
		/// </summary>
		/// <param name="categoryCode">分類コード</param>
		/// <param name="rebroTreePath">ツリーパス</param>
		/// <param name="arr">分類名称を返します</param>
		/// <returns>true:成功</returns>
		public bool GetCategoryNameSupportRebroTreePath(string categoryCode, string rebroTreePath, ref string[] arr)
		{
			// A non-empty path wins over the code and is split on backslashes, so the array can
			// hold any number of parts. For example, "A\B" gives two elements.
			if (!string.IsNullOrEmpty(rebroTreePath))
			{
				arr = rebroTreePath.Split('\\');
			}
			else
			{
				string largeName = null;
				string middleName = null;
				string smallName = null;

				string field = null;
				string detail = null;
				GetCategoryName(categoryCode, ref field, ref largeName, ref middleName, ref smallName, ref detail);

				// Each missing level is replaced with "その他", so the fallback array always has
				// exactly three non-empty entries. The method returns true even when the code is
				// invalid and GetCategoryName finds nothing.
				if (string.IsNullOrEmpty(middleName))
					middleName = "その他";

				if (string.IsNullOrEmpty(smallName))
					smallName = "その他";

				if (string.IsNullOrEmpty(detail))
					detail = "その他";

				arr = new string[] { middleName, smallName, detail };
			}
			return true;
		}

		/// <summary>
		/// 分類コードから分類名称を取得します
		/// </summary>
		/// <param name="categoryCode">分類コード</param>
		/// <param name="largeName">大分類</param>
		/// <param name="middleName">中分類</param>
		/// <param name="smallName">小分類</param>
		/// <param name="detailName">細分類</param>
		/// <returns>true:成功</returns>
		public bool GetCategoryName(string categoryCode, ref string fieldName, ref string largeName, ref string middleName, ref string smallName, ref string detailName)
		{
			// Codes that are not exactly 14 characters return false and leave every ref argument
			// unchanged.
			if (categoryCode != null && categoryCode.Length == 14)
			{
				string code;
				string code2;
				string code3;
				string code4;
				string code5;

				// For the code "11223334444555", the keys tried are "11000000000000" for the
				// field, "11220000000000" for the large level, "1122333" padded for the middle
				// level, "11223334444000" for the small level, and the full code for the detail
				// level.
				code = categoryCode.Substring(0, 2) + "000000000000";
				if (categoryTable.ContainsKey(code))
				{
					fieldName = categoryTable[code];
				}
				else if (categoryTable8 != null && categoryTable8.ContainsKey(code))
				{
					fieldName = categoryTable8[code];
				}
				else
				{
					fieldName = null;
				}


				code5 = "0000000000";
				// Each level looks in categoryTable first and then in categoryTable8 if that
				// exists; a miss in both sets the level to null.
				code2 = categoryCode.Substring(0, 4) + code5;
				if (categoryTable.ContainsKey(code2))
				{
					largeName = categoryTable[code2];
				}
				else if (categoryTable8 != null && categoryTable8.ContainsKey(code2))
				{
					largeName = categoryTable8[code2];
				}
				else
				{
					largeName = null;
				}


				// The middle level goes through GetCategoryNameMiddle, which pads the 7-digit
				// prefix with seven zeros and applies the same two-table order.
				middleName = this.GetCategoryNameMiddle(categoryCode.Substring(0, 7));

				code4 = "000";
				code3 = categoryCode.Substring(0, 11) + code4;
				if (categoryTable.ContainsKey(code3))
				{
					smallName = categoryTable[code3]; 
				}
				else if (categoryTable8 != null && categoryTable8.ContainsKey(code3))
				{
					smallName = categoryTable8[code3];
				}
				else
				{
					smallName = null;
				}


				// The detail name is looked up with the full code, so it is found only when the
				// exact 14-digit code is a row in one of the tables.
				if (categoryTable.ContainsKey(categoryCode))
				{
					detailName = categoryTable[categoryCode];
				}
				else if (categoryTable8 != null && categoryTable8.ContainsKey(categoryCode))
				{
					detailName = categoryTable8[categoryCode];
				}
				else
				{
					detailName = null;
				}

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// 分類コードから分類名称を取得します
		/// </summary>
		/// <param name="categoryCode">分類コード</param>
		/// <param name="largeName">大分類</param>
		/// <param name="middleName">中分類</param>
		/// <param name="smallName">小分類</param>
		/// <param name="detailName">細分類</param>
		/// <returns>true:成功</returns>
		public bool GetCategoryName(string categoryCode, ref string largeName, ref string middleName, ref string smallName, ref string detailName)
		{
			string field = null;
			return GetCategoryName(categoryCode, ref field, ref largeName, ref middleName, ref smallName, ref detailName);
		}

		/// <summary>
		/// 分類コードから分類名称を取得します
		/// </summary>
		/// <param name="categoryCode">分類コード</param>
		/// <param name="middleName">中分類</param>
		/// <param name="smallName">小分類</param>
		/// <param name="detailName">細分類</param>
		/// <returns>true:成功</returns>
		public bool GetCategoryName(string categoryCode, ref string middleName, ref string smallName, ref string detailName)
		{
			string large;
			string field = null;
			large = null;
			return GetCategoryName(categoryCode, ref field, ref large, ref middleName, ref smallName, ref detailName);
		}

		/// <summary>
		/// 分類コードから分類名の後ろにカッコで[種目-大項目-中項目]で付けて分類名称を取得します
		/// </summary>
		/// <param name="categoryCode">分類コード</param>
		/// <param name="fieldName">種目</param>
		/// <param name="largeName">大分類</param>
		/// <param name="middleName">中分類</param>
		/// <param name="smallName">小分類</param>
		/// <param name="detailName">細分類</param>
		/// <returns>true:成功</returns>
		public bool GetCategoryNameWithCode(string categoryCode, ref string fieldName, ref string largeName, ref string middleName, ref string smallName, ref string detailName)
		{
			if (categoryCode != null && categoryCode.Length == 14)
			{
				string code;
				string categoryCode7;
				string code3;
				string code4;
				string code5;

				code = categoryCode.Substring(0, 2) + "000000000000";
				if (categoryTable.ContainsKey(code))
				{
					// Each level's name gets its own code segments appended in brackets. For
					// "11223334444555" the field becomes "name [11]" and the large level becomes
					// "name [11-22]".
					fieldName = string.Format("{0} [{1}]", categoryTable[code], categoryCode.Substring(0, 2));
				}
				else if (categoryTable8 != null && categoryTable8.ContainsKey(code))
				{
					fieldName = string.Format("{0} [{1}]", categoryTable8[code], categoryCode.Substring(0, 2));
				}
				else
				{
					fieldName = null;
				}


				code5 = "0000000000";
				code3 = categoryCode.Substring(0, 4) + code5;
				if (categoryTable.ContainsKey(code3))
				{
					largeName = string.Format("{0} [{1}-{2}]", categoryTable[code3], categoryCode.Substring(0, 2), categoryCode.Substring(2, 2));
				}
				else if (categoryTable8 != null && categoryTable8.ContainsKey(code3))
				{
					largeName = string.Format("{0} [{1}-{2}]", categoryTable8[code3], categoryCode.Substring(0, 2), categoryCode.Substring(2, 2));

				}
				else
				{
					largeName = null;
				}


				// Here the middle name is assigned only when the full 14-digit code exists in a
				// table; otherwise middleName keeps whatever value the caller passed in.
				categoryCode7 = categoryCode.Substring(0, 7);
				if (categoryTable.ContainsKey(categoryCode))
				{
					middleName = string.Format("{0} [{1}-{2}-{3}]", GetCategoryNameMiddle(categoryCode7), categoryCode.Substring(0, 2), categoryCode.Substring(2, 2), categoryCode.Substring(4, 3));
				}
				else if (categoryTable8 != null && categoryTable8.ContainsKey(categoryCode))
				{
					middleName = string.Format("{0} [{1}-{2}-{3}]", GetCategoryNameMiddle(categoryCode7), categoryCode.Substring(0, 2), categoryCode.Substring(2, 2), categoryCode.Substring(4, 3));
				}

				code4 = "000";
				code = categoryCode.Substring(0, 11) + code4;
				if (categoryTable.ContainsKey(code))
				{
					// For "11223334444555" the small level reads "name [11-22-333-4444]" and the
					// detail level reads "name [11-22-333-4444-555]".
					smallName = string.Format("{0} [{1}-{2}-{3}-{4}]", categoryTable[code], categoryCode.Substring(0, 2), categoryCode.Substring(2, 2), categoryCode.Substring(4, 3), categoryCode.Substring(7, 4)); 
				}
				else if (categoryTable8 != null && categoryTable8.ContainsKey(code))
				{
					smallName = string.Format("{0} [{1}-{2}-{3}-{4}]", categoryTable8[code], categoryCode.Substring(0, 2), categoryCode.Substring(2, 2), categoryCode.Substring(4, 3), categoryCode.Substring(7, 4));
				}
				else
				{
					smallName = null;
				}


				if (categoryTable.ContainsKey(categoryCode))
				{
					detailName = string.Format("{0} [{1}-{2}-{3}-{4}-{5}]", categoryTable[categoryCode], categoryCode.Substring(0, 2), categoryCode.Substring(2, 2), categoryCode.Substring(4, 3), categoryCode.Substring(7, 4), categoryCode.Substring(11, 3));
				}
				else if (categoryTable8 != null && categoryTable8.ContainsKey(categoryCode))
				{
					detailName = string.Format("{0} [{1}-{2}-{3}-{4}-{5}]", categoryTable8[categoryCode], categoryCode.Substring(0, 2), categoryCode.Substring(2, 2), categoryCode.Substring(4, 3), categoryCode.Substring(7, 4), categoryCode.Substring(11, 3));
				}
				else
				{
					detailName = null;
				}

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// 分類コードから分類名の後ろにカッコで[種目-大項目-中項目]で付けて分類名称を取得します
		/// </summary>
		/// <param name="categoryCode">分類コード</param>
		/// <param name="largeName">大分類</param>
		/// <param name="middleName">中分類</param>
		/// <param name="smallName">小分類</param>
		/// <param name="detailName">細分類</param>
		/// <returns>true:成功</returns>
		public bool GetCategoryNameWithCode(string categoryCode, ref string largeName, ref string middleName, ref string smallName, ref string detailName)
		{
			string field = null;
			return GetCategoryNameWithCode(categoryCode, ref field, ref largeName, ref middleName, ref smallName, ref detailName);
		}

		/// <summary>
		/// 分類コードから分類名の後ろにカッコで[[種目-大項目-中項目]]で付けて分類名称を取得します
		/// </summary>
		/// <param name="categoryCode">分類コード</param>
		/// <param name="middleName">中分類</param>
		/// <param name="smallName">小分類</param>
		/// <param name="detailName">細分類</param>
		/// <returns>true:成功</returns>
		public bool GetCategoryNameWithCode(string categoryCode, ref string middleName, ref string smallName, ref string detailName)
		{
			string large;
			string field = null;
			large = null;
			return GetCategoryNameWithCode(categoryCode, ref field, ref large, ref middleName, ref smallName, ref detailName);
		}

		/// <summary>
		/// 分類名称から分類コードを取得します
		/// </summary>
		/// <param name="middleName">中分類</param>
		/// <param name="smallName">小分類</param>
		/// <param name="detailName">細分類</param>
		/// <returns>分類コード（見つからなければ、"50908000000000"）</returns>
		public string GetCategoryCode(string middleName, string smallName, string detailName)
		{
			int pattern;
			string result;

			string code;
			string big;
			string mid;
			string small;
			Dictionary<string, string> table;

			int tableIdx; // 0..1

			// A null name and an empty name build the same cache key, so the two share a cached
			// answer.
			if (cacheCategoryCode != null && cacheCategoryCode.ContainsKey(middleName + "|" + smallName + "|" + detailName))
			{
				return cacheCategoryCode[middleName + "|" + smallName + "|" + detailName];
			}

			result = null;
			code = "50908000000000";
			tableIdx = 0;
			table = categoryTable;
			// Searches categoryTable and then categoryTable8. The loop stops early once a full
			// match sets result, or when categoryTable8 is null.
			while (result == null && table != null && tableIdx < 2)
			{
				pattern = 1; //大分類検索

				string targetName;

				// The fallback code is reset for each table. When a second table is searched, a
				// partial match from the first is replaced by whatever the second table yields.
				code = "50908000000000";
				small = "";
				big = small;
				mid = small;

				// This is a three-stage scan in the dictionary's enumeration order. Each stage can
				// match only entries enumerated after the match of the stage before it, so row
				// order decides the outcome.
				foreach (string str in table.Keys)
				{
					targetName = str.Substring(0, 7);

					big = str.Substring(7, 4);

					string itemName = table[str];

					// Stage 1 takes the first entry named middleName and remembers its 7-digit
					// prefix. From then on, code holds that entry's key as the partial answer.
					if (pattern == 1)
					{
						if (itemName == middleName)
						{
							code = str;
							mid = targetName;
							pattern = 2;
						}
					}
					else if (pattern == 2)
					{
						// This step compares against smallName.
						if (itemName == smallName && mid == targetName)
						{
							code = str;
							small = big;
							pattern = 3;
						}
					}
					else if (pattern == 3)
					{
						// Stage 3 needs the detail name plus the same 7-digit prefix and the same
						// digits 7 to 10 that stage 2 recorded. For example, a match on
						// "11223334444000" at stage 2 needs a later key starting with
						// "11223334444".
						if (itemName == detailName && mid == targetName && small == big)
						{
							result = str;
							break;
						}
					}

				}

				tableIdx++;
				table = this.categoryTable8;
			}

			// Without a full match, the result is the key of the deepest stage reached in the last
			// table searched, or "50908000000000" if stage 1 never matched.
			if (result == null)
				result = code; //no "detailName" in table

			if (cacheCategoryCode == null)
				cacheCategoryCode = new Dictionary<string, string>();
			// Both found codes and fallback codes are cached, so repeated calls with the same
			// names skip the scan.
			cacheCategoryCode[middleName + "|" + smallName + "|" + detailName] = result;

			return result;

		}

		/// <summary>
		/// 中分類部分相当の分類名称を取得します
		/// </summary>
		/// <param name="sevenCode"></param>
		/// <returns></returns>
		public string GetCategoryNameMiddle(string sevenCode)
		{
			// Only a 7-character prefix is accepted; any other length or null returns null.
			if (sevenCode != null && sevenCode.Length == 7)
			{
				if (categoryTable.ContainsKey(sevenCode + "0000000"))
				{
					return categoryTable[sevenCode + "0000000"];
				}
				else if (categoryTable8 != null && categoryTable8.ContainsKey(sevenCode + "0000000"))
				{
					return categoryTable8[sevenCode + "0000000"];
				}

				return null;

			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 分類一覧からObjectTreeComboBoxに設定するDictionaryを取得します
		/// </summary>
		/// <returns>Dictionary</returns>
		public Dictionary<string, object> GetCategoryDictionaryForObjectTreeComboBox()
		{
			string largein;
			string middlein;
			string fieldsin;
			string smallin;
			string detailin;

			Dictionary<string, object> categoryDictionary = new Dictionary<string, object>();

			// 最初の未設定
			categoryDictionary["\\" + "未設定"] = "";

			foreach (string key in categoryTable.Keys) // Cateogry
			{

				// Keys ending in seven zeros are field, large or middle rows and are skipped.
				// Small rows ending in "000" are kept. Only categoryTable is listed, and
				// categoryTable8 is not.
				if (key.EndsWith("0000000"))
					continue;


				largein = null;
				middlein = null;
				fieldsin = null;
				smallin = null;
				detailin = null;

				if (this.GetCategoryNameWithCode(key, ref fieldsin, ref largein, ref middlein, ref smallin, ref detailin))
				{
					// The display path starts with a backslash and carries each level's bracketed
					// code. Because the dictionary indexer is used, a repeated path keeps the last
					// key.
					string categoryValueText = string.Format("\\{0}\\{1}\\{2}\\{3}\\{4}", fieldsin, largein, middlein, smallin, detailin);
					categoryDictionary[categoryValueText] = key;
				}

			}

			return categoryDictionary;
		}

		/// <summary>
		/// 電気設備の分類なら真を返す
		/// </summary>
		/// <param name="categoryCode">分類コード</param>
		/// <returns>判定結果</returns>
		public bool IsElectricCategory(string categoryCode)
		{
			if (!string.IsNullOrEmpty(categoryCode) && categoryCode.Length == 14)
			{
				// Only well-formed 14-character codes are tested; anything else is reported as not
				// electric.
				return categoryCode.StartsWith("40");
			}

			return false;
		}
		/// <summary>
		/// 分類コードから一番詳しく入力されている名称を取得します
		/// </summary>
		/// <param name="categoryCode">分類コード</param>
		/// <returns>名称</returns>
		public string GetLastCategoryNameWithCode(string categoryCode)
		{

			string large;
			string middle;
			string small;
			string detail;

			large = null;
			middle = null;
			small = null;
			detail = null;

			string field = null;
			if (this.GetCategoryNameWithCode(categoryCode, ref field, ref large, ref middle, ref small, ref detail))
			{
				// The deepest non-empty level wins, so a code whose detail row is missing falls
				// back to its small, middle or large name, and finally to "".
				if (!string.IsNullOrEmpty(detail))
					return detail;
				else if (!string.IsNullOrEmpty(small))
					return small;
				else if (!string.IsNullOrEmpty(middle))
					return middle;
				else if (!string.IsNullOrEmpty(large))
					return large;
				else
					return "";
			}
			else
			{
				return "";
			}
		}
		/// <summary>
		/// 分類コード以下から3分類ごとに「-」区切りで分類コードを返す
		/// </summary>
		/// <param name="categoryCode">分類コード</param>
		/// <returns>ハイフン区切り分類コード</returns>
		public static string GetDivideCategoryCode(string categoryCode)
		{
			if (!string.IsNullOrEmpty(categoryCode) && categoryCode.Length == 14)
			{
				// Splits the code into its 2-2-3-4-3 segments, so "11223334444555" becomes
				// "11-22-333-4444-555"; any other length gives "".
				return string.Format("{0}-{1}-{2}-{3}-{4}",
					categoryCode.Substring(0, 2),
					categoryCode.Substring(2, 2),
					categoryCode.Substring(4, 3),
					categoryCode.Substring(7, 4),
					categoryCode.Substring(11, 3));
			}
			return "";
		}

		/// <summary>
		/// 情報IDから情報名称を取得します
		/// </summary>
		/// <param name="itemID">情報ID（補足情報と単位を含めた文字列でも可）</param>
		/// <returns>情報名称（見つからなければNull）</returns>
		public string GetInfoName(string itemID, bool hide50hz, bool hide60hz, bool hideExtFile)
		{
			string unit = null;
			string[] exts = null;
			if (itemID == null)
				return null;

			unit = null;
			exts = null;
			// Splits the full ID in place so that itemID keeps only the info part. For example,
			// "A&X&Y@U" leaves "A", with the extension IDs X and Y and the unit U.
			DivideInfo(itemID, ref itemID, ref unit, ref exts);

			if (infoTable.ContainsKey(itemID))
			{
				StemInfoData info = infoTable[itemID];
				if (info != null && info.IsHideCategory() == false)
				{
					if (hideExtFile && info.IsExtFileCategory())
					{
						return null;
					}

					string resultName = info.Name;

					if (exts != null && exts.Length > 0)
					{
						// The 50 Hz and 60 Hz checks compare the raw extension IDs, before any
						// name lookup.
						if (hide50hz && Array.IndexOf<string>(exts, "HZ50") >= 0)
						{
							return null;
						}
						if (hide60hz && Array.IndexOf<string>(exts, "HZ60") >= 0)
						{
							return null;
						}
						// Extension names are joined as "(x,y)". IDs with no name in the table are
						// skipped, and if none of them has a name, no parentheses are added.
						bool flg = true;
						for (int i = 0; i < exts.Length; i++)
						{
							string extName = this.GetExtensionName(exts[i]);
							if (!String.IsNullOrEmpty(extName))
							{
								if (flg)
								{
									resultName += "(" + extName;
									flg = false;
								}
								else
								{
									resultName += "," + extName;
								}
							}
						}
						if (!flg)
						{
							resultName += ")";
						}
					}
					// An unknown unit ID still adds brackets, because GetUnitName returns null and
					// the result then ends in "[]".
					if (unit != null)
						resultName += "[" + this.GetUnitName(unit) + "]";
					return resultName;
				}

			}
			return null;
		}

		/// <summary>
		/// 情報IDから情報名称を取得します(空調機等は非表示)。
		/// </summary>
		/// <param name="itemID">情報ID</param>
		/// <returns>情報名称（見つからなければNull)</returns>
		public string GetInfoName(string itemID)
		{
			return this.GetInfoName(itemID, false, false, true);
		}

		/// <summary>
		/// 情報IDから情報を取得します
		/// </summary>
		/// <param name="itemID">情報ID</param>
		/// <returns>情報</returns>
		public StemInfoData GetInfo(string itemID)
		{
			if (!string.IsNullOrEmpty(itemID) && infoTable.ContainsKey(itemID))
			{
				return infoTable[itemID];
			}
			else
			{
				return null;
			}
		}


		/// <summary>
		/// 情報が配管かダクトか判断する
		/// </summary>
		/// <param name="itemID">情報</param>
		/// <returns>判断結果</returns>
		public bool IsConnectInfo(string itemID)
		{
			string itemUnt = null;
			string[] itemExts = null;
			// Only the info part decides the answer; the unit and extensions are split off and
			// ignored.
			DivideInfo(itemID, ref itemID, ref itemUnt, ref itemExts);

			if (infoTable.ContainsKey(itemID))
			{
				StemInfoData info = infoTable[itemID];
				if (info.Category == "ダクト接続口情報")
				{
					return true;
				}
				else if (info.Category == "配管接続口情報" || info.Category == "配管接続口仕様情報")
				{
					return true;
				}
			}
			return false;

		}

		/// <summary>
		/// 情報IDチェック
		/// </summary>
		/// <param name="itemID">チェックするItemID</param>
		/// <returns>チェック結果</returns>
		public bool IsValidItemID(string itemID)
		{
			string itemInf = null;
			string itemUnt = null;
			string[] itemExts = null;

			if (String.IsNullOrEmpty(itemID))
				return false;

			itemInf = null;
			itemUnt = null;
			itemExts = null;
			// Only the info part is checked; unit and extension IDs may be anything, and
			// IsValidFullItemID checks those as well.
			DivideInfo(itemID, ref itemInf, ref itemUnt, ref itemExts);
			return infoTable.ContainsKey(itemInf);
		}

		/// <summary>
		/// 全体IDチェック
		/// </summary>
		/// <param name="itemID">チェックする全体ID</param>
		/// <returns>チェック結果</returns>
		public bool IsValidFullItemID(string itemID)
		{
			string itemInf = null;
			string itemUnt = null;
			string[] itemExts = null;
			if (String.IsNullOrEmpty(itemID))
				return false;

			itemInf = null;
			itemUnt = null;
			itemExts = null;
			DivideInfo(itemID, ref itemInf, ref itemUnt, ref itemExts);
			if (!infoTable.ContainsKey(itemInf))
				return false;

			// An empty unit, such as in "A@", passes; a non-empty unit must exist in unitTable,
			// and so must each extension ID.
			if (!String.IsNullOrEmpty(itemUnt) && !unitTable.ContainsKey(itemUnt))
				return false;

			if (itemExts != null)
			{
				foreach (string ext in itemExts)
				{
					if (!extensionTable.ContainsKey(ext))
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 全体IDから情報、単位、補足情報を分解します。
		/// </summary>
		/// <param name="itemID">全体ID</param>
		/// <param name="info">情報</param>
		/// <param name="unit">単位</param>
		/// <param name="exts">補足情報</param>
		public static void DivideInfo(string itemID, ref string info, ref string unit, ref string[] exts)
		{
			unit = null;
			exts = null;

			info = itemID;
			if (!string.IsNullOrEmpty(itemID))
			{
				// The first '@' is split off before '&', so everything after it, including any
				// '&', becomes the unit.
				int p = info.IndexOf('@');
				if (p >= 0)
				{
					unit = info.Substring(p + 1);
					info = info.Substring(0, p);
				}

				// Extensions are whatever follows the first '&' in the remaining info part, split
				// on each later '&'. "A&" therefore gives one empty extension ID.
				int q = info.IndexOf('&');
				if (q >= 0)
				{
					exts = info.Substring(q + 1).Split('&');
					info = info.Substring(0, q);
				}
			}
		}

		/// <summary>
		/// 情報、単位、補足情報から全体IDを作成します。
		/// </summary>
		/// <param name="info">情報</param>
		/// <param name="unit">単位</param>
		/// <param name="exts">補足情報</param>
		/// <returns>全体ID</returns>
		public static string CreateInfoString(string info, string unit, string[] exts)
		{
			if (String.IsNullOrEmpty(info))
				return "";

			string s = info;

			// Builds the reverse of DivideInfo: info, then "&id" for each extension, then "@unit".
			// For example, "A", "U" and {"X","Y"} give "A&X&Y@U".
			if (exts != null)
			{
				int extsLen = exts.Length;
				//補足情報IDが設定されている
				if (extsLen > 0)
				{
					for (int i = 0; i < exts.Length; i++)
					{
						string id = exts[i];
						s += "&" + id;
					}
				}
			}

			// A null or empty unit adds no '@'. An empty info gives "" even when a unit or
			// extensions are supplied.
			if (!String.IsNullOrEmpty(unit))
				s += "@" + unit;

			return s;
		}

		/// <summary>
		/// 情報一覧からObjectTreeComboBoxに設定するDictionaryを取得します
		/// </summary>
		/// <returns>Dictionary</returns>
		public Dictionary<string, object> GetInfoDictionaryForObjectTreeComboBox()
		{
			Dictionary<string, object> infoDictionary = new Dictionary<string, object>();

			// 最初の未設定
			infoDictionary["\\" + "未設定"] = "";

			foreach (string key in infoTable.Keys)
			{
				StemInfoData info = infoTable[key];
				// Hidden categories and extension-file categories are left out. Entries are shown
				// as "\category\name [id]" with the ID as the value.
				if (!info.IsHideCategory() && !info.IsExtFileCategory())
				{
					string infoValueText = string.Format("\\{0}\\{1} [{2}]", info.Category, info.Name, key);
					infoDictionary[infoValueText] = key;
				}
			}

			return infoDictionary;
		}


		/// <summary>
		/// 分類リストに使うリストを作成して返します
		/// </summary>
		/// <returns>分類リスト</returns>
		public ValueList GetCategoryValueList()
		{
			// 使いまわし
			ValueList categoryValueList = this.categoryValueList;
			// The cached list is returned as is, so category changes after the first build appear
			// only after LoadCSV resets the field.
			if (categoryValueList != null)
				return categoryValueList;

			string large;
			string middle;
			string fields;
			string small;
			string detail;
			large = null;
			middle = null;
			fields = null;
			small = null;
			detail = null;

			categoryValueList = new ValueList();
			// The new list is stored in the field before it is filled, and then populated with the
			// same rows and skip rule as GetCategoryDictionaryForObjectTreeComboBox, but with no
			// leading backslash.
			this.categoryValueList = categoryValueList;
			categoryValueList.Add("未設定", "");

			foreach (KeyValuePair<string, string> pair in categoryTable)
			{

				// 詳細が無いので飛ばす
				if (pair.Key.EndsWith("0000000"))
					continue;

				large = null;
				middle = null;
				fields = null;
				small = null;
				detail = null;

				if (this.GetCategoryNameWithCode(pair.Key, ref fields, ref large, ref middle, ref small, ref detail))
				{
					string categoryValueText = string.Format("{0}\\{1}\\{2}\\{3}\\{4}", fields, large, middle, small, detail);
					categoryValueList.Add(categoryValueText, pair.Key);
				}
			}

			return categoryValueList;
		}

		/// <summary>
		/// 単位IDから単位名称を取得します
		/// </summary>
		/// <param name="unitID">単位ID</param>
		/// <returns>単位名称（見つからなければNull）</returns>
		public string GetUnitName(string unitID)
		{
			if (unitID == null)
				return null;

			if (unitTable.ContainsKey(unitID))
			{
				return unitTable[unitID].Name;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 単位一覧からComboBoxに設定するDictionaryを取得します
		/// </summary>
		/// <returns>Dictionary</returns>
		public Dictionary<string, object> GetUnitDictionaryForComboBox(string unitCategory)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();

			// 最初の未設定
			result["未設定"] = "";

			foreach (string key in unitTable.Keys)
			{
				StemUnitData info = unitTable[key];
				// A null category returns every unit; any other value must equal a unit's Category
				// exactly.
				if (unitCategory == null || info.Category == unitCategory)
				{
					string infoValueText = string.Format("{0} [{1}]", info.Name, key);
					result[infoValueText] = key;
				}
			}

			return result;
		}

		/// <summary>
		/// 補足情報IDから補足情報名称を取得します
		/// </summary>
		/// <param name="extensionID">補足情報ID</param>
		/// <returns>補足情報名称（見つからなければNull）</returns>
		public string GetExtensionName(string extensionID)
		{
			if (extensionID == null)
				return null;

			if (extensionTable.ContainsKey(extensionID))
			{
				return extensionTable[extensionID];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 補足情報一覧からComboBoxに設定するDictionaryを取得します
		/// </summary>
		/// <returns>Dictionary</returns>
		public Dictionary<string, object> GetExtensionDictionaryForComboBox()
		{
			Dictionary<string, object> result = new Dictionary<string, object>();

			// 最初の未設定
			result["未設定"] = "";

			foreach (string key in extensionTable.Keys)
			{
				// Each extension is shown as "name [id]" with the ID as the value, after the
				// leading "未設定" entry.
				string infoValueText = string.Format("{0} [{1}]", extensionTable[key], key);
				result[infoValueText] = key;
			}

			return result;
		}
		/// <summary>
		/// Trims surrounding whitespace first and then surrounding double quotes, so ` "ABC" `
		/// becomes "ABC". Null or empty input gives "".
		/// </summary>
		private string TrimCSV(string data)
		{
			if (string.IsNullOrEmpty(data))
				return "";
			string s = data.Trim();
			return s.Trim('"');
		}
	}
}
