/*
 * Writes the spiral duct fabrication list to CSV. The document either appends below an existing
 * file or starts a new one with a header row built from a template. It then lets each spiral duct
 * block add its own rows, and saves with the chosen encoding. The utility class creates this
 * document and initialises it under the Fabricate classification.
 */
using System.Collections.Generic;
using System.Text;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// スパイラルダクト加工一覧作成ドキュメントクラス(ブロックは SpiralDuctFabricateChartCreateBlock)
	/// </summary>
	public class SpiralDuctFabricateChartCreateDocument : ChartCreateDocument
	{
		public SpiralDuctFabricateChartCreateDocument()
		{
		}

		public override ChartCreateBlock NewChartCreateBlock(NumberingKey numberingKey)
		{
			return new SpiralDuctFabricateChartCreateBlock(numberingKey);
		}

		/// <summary>
		/// CSVを出力する。追記モードで既存のファイルが読めれば、その下に行を追加します。
		/// </summary>
		/// <param name="fileName">CSVファイル名</param>
		/// <param name="encoding">文字コード</param>
		/// <param name="propertyKeys">追加するプロパティの属性名一覧</param>
		/// <param name="isAppendMode">追記するか</param>
		/// <param name="isUseUnitNumber">通し番号を使用するか</param>
		public void SaveToCsv(string fileName, Encoding encoding, IList<string> propertyKeys, bool isAppendMode, bool isUseUnitNumber)
		{
			CSVDocument doc = new CSVDocument();
			// A new file, or an append whose file cannot be loaded, starts from an empty document
			// plus a header row; a file that loads keeps its rows and gets no second header.
			if (isAppendMode == false || doc.Load(fileName, false) == false)
			{
				doc = new CSVDocument();

				// The header row comes from the spiral duct CSV template, with one column added for
				// each property key that has a name format.
				CSVDocument headerDoc = new CSVDocument();
				if (headerDoc.Load(Application.Directories.Templates + "CSVTemplateForSpiralDuct.csv", false) == false)
				{
					// Without the template the method returns before saving, so the target file is
					// left as it was.
					return;
				}
				List<string> data = headerDoc[0];
				string[] propertyNameFormat = null;
				foreach (string key in propertyKeys)
				{
					propertyNameFormat = null;
					if (TemplateUtility.TryGetPropertyNameFormat(key, ref propertyNameFormat) == true)
					{
						// Element 2 of the name format is the column heading; a key with no name
						// format adds no column.
						data.Add(propertyNameFormat[2]);
					}
				}
				doc.AddLine(data);
			}

			foreach (ChartCreateBlock block in this)
			{
				// Blocks of any other type are skipped and add no rows.
				SpiralDuctFabricateChartCreateBlock spiralDuctBlock = block as SpiralDuctFabricateChartCreateBlock;
				if (spiralDuctBlock != null)
				{
					spiralDuctBlock.SaveToCsv(doc, propertyKeys, isUseUnitNumber);
				}
			}
			doc.Save(fileName, encoding);
		}
	}

	/// <summary>
	/// スパイラルダクト加工一覧の作成ドキュメントを生成します。
	/// </summary>
	public class SpiralDuctFabricateChartCreateUtility : ChartCreateUtility
	{
		public SpiralDuctFabricateChartCreateUtility()
		{
		}

		public override ChartCreateDocument NewChartCreateDocument(Database database, NumberingDictionary numberingDictionary, TemplateDocumentInfo templateDocumentInfo, Dictionary<string, string> documentAttributes, ChartCreateOption option)
		{
			ChartCreateDocument document = new SpiralDuctFabricateChartCreateDocument();
			document.Initialize(database, NumberingClassification.Fabricate, numberingDictionary, templateDocumentInfo, documentAttributes, option);
			return document;
		}
	}
}
