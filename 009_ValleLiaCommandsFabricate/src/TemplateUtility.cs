/*
 * Lists the conversion templates available for each command type and parses property placeholders
 * of the form **[table][column]n. LoadFabricateTemplateInfos puts the built-in templates first and
 * then adds user templates from the local data folder, and OpenFileDocumentInfo passes a chosen
 * template to the Excel or drawing Open method by its file type. TryGetPropertyNameFormat is
 * shared with the document info classes to split placeholders, and CollectForeignDocumentInfos
 * gathers numbering keys from each open document that has a database.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Databases;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// 板金テンプレートユーティリティクラスです。
	/// </summary>
	public sealed class TemplateUtility
	{
		#region メンバ変数

		/// <summary>
		/// ユニット図上で利用できる識別子
		/// </summary>
		public const string UnitUserPrefix = "***";

		/// <summary>
		/// ユニット属性による識別子パターン
		/// </summary>
		public const string PropertyKeyPattern = @"^\*\*\[(.+)\]\[(.+)\]([0-9]*)$";

		#endregion

		#region プロパティ

		/// <summary>
		/// 基本板金テンプレートのパスを取得します。
		/// </summary>
		public static string BaseTemplatePath { get { return Directories.LocalDataFiles + @"FabricateTemplate2\"; } }

		#endregion
		
		#region メソッド

		/// <summary>
		/// プロパティ変数から図面・物件情報のフォーマット情報を生成します。
		/// </summary>
		/// <param name="regex">キーパターン正規表現</param>
		/// <param name="propertyKey">プロパティ変数のフォーマット</param>
		/// <param name="getNames">プロパティ変数から生成したフォーマット情報の文字列配列(2番以降のみ)</param>
		public static bool TryGetPropertyNameFormat(Regex regex, string propertyKey, ref string[] getNames)
		{
			// Only a regex whose pattern string equals PropertyKeyPattern is accepted; a null
			// regex, another regex, or null or empty input returns false and leaves getNames
			// unchanged.
			if(regex == null) return false;
			if(regex.ToString() != PropertyKeyPattern) return false;
			if(string.IsNullOrEmpty(propertyKey)) return false;

			// Worked trace: **[図面情報][番号]3 gives [1]=図面情報, [2]=番号, [3]=3; the digits are optional,
			// so **[A][B] gives an empty [3]. Because (.+) is greedy, **[a][b][c] gives [1]=a][b
			// and [2]=c.
			Match match = regex.Match(propertyKey);
			// On success this pattern always yields 4 groups: the whole match plus three captures.
			if(match.Success && match.Groups.Count == 4)
			{
				// A new array is assigned; [0] holds the whole match, and the callers in this code
				// use [1] and [2].
				getNames = new string[4];
				getNames[0] = match.Groups[0].Value;
				getNames[1] = match.Groups[1].Value;
				getNames[2] = match.Groups[2].Value;
				getNames[3] = match.Groups[3].Value;
				return true;
			}
			return false;
			
		}

		/// <summary>
		/// プロパティ変数から図面・物件情報のフォーマット情報を生成します。
		/// </summary>
		/// <param name="propertyKey">プロパティ変数のフォーマット</param>
		/// <param name="getNames">プロパティ変数から生成したフォーマット情報の文字列配列(2番以降のみ)</param>
		public static bool TryGetPropertyNameFormat(string propertyKey, ref string[] getNames)
		{
			// Builds a new Regex from PropertyKeyPattern on each call, so it always passes the
			// pattern check above.
			return TryGetPropertyNameFormat(new Regex(PropertyKeyPattern), propertyKey, ref getNames);
		}

		/// <summary>
		/// 指定されたプロパティがテンプレート図面情報に一度出力されるプロパティであるか問い合わせます。
		/// </summary>
		/// <param name="propertyKey">プロパティキー</param>
		public static bool IsOncePropertyForTemplate(string propertyKey)
		{
			// True only for keys starting exactly with **[物件情報][ or **[図面情報][, so **[図面情報][X] is
			// true and **[X][Y] is false.
			if(!propertyKey.StartsWith("**[" + "物件情報" + "][")
				&& !propertyKey.StartsWith("**[" + "図面情報" + "]["))
				return false;
			
			return true;
		}
		
		/// <summary>
		/// コマンドタイプに関連付けられている既存の板金テンプレートファイル情報をコレクションを作成します。
		/// </summary>
		/// <param name="commandType">板金テンプレートコマンドタイプ</param>
		static FabricateTemplateInfos LoadSystemFabricateTemplateInfos(FabricateTemplateCommandType commandType)
		{
			FabricateTemplateInfos infos = new FabricateTemplateInfos();

			// Each case adds its built-in entries in display order; PipeSingleMaterialList and any
			// type without a case yield an empty collection.
			switch(commandType)
			{
				case FabricateTemplateCommandType.PipeUnitChart :
				{
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "ユニット図(A4)", Directories.Templates + "PipeUnitTemplate(A4).reb"));
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "ユニット図(A3)", Directories.Templates + "PipeUnitTemplate(A3).reb"));
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "単品加工図(3段)", Directories.Templates + "PipeSingleFabricateTemplate3.reb"));
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "単品加工図(5段)", Directories.Templates + "PipeSingleFabricateTemplate5.reb"));
					
					break;
				}
				case FabricateTemplateCommandType.PipeMaterialList :
				{
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "テンプレート１(xlsx)", Directories.Templates + "PipeFabricateListTemplate1.xlsx"));
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "テンプレート２(xlsx)", Directories.Templates + "PipeFabricateListTemplate2.xlsx"));
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "テンプレート１(xls)", Directories.Templates + "PipeFabricateListTemplate1.xls"));
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "テンプレート２(xls)", Directories.Templates + "PipeFabricateListTemplate2.xls"));
					break;
				}
				case FabricateTemplateCommandType.DuctUnitChart	:
				{
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "ダクト部材図", Directories.Templates + "DuctUnitTemplate.reb"));
					break;
				}
				case FabricateTemplateCommandType.DuctSingleChart	:
				{
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "ダクト単品図", Directories.Templates + "FabricateDuctTemplate2.reb"));
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "ダクト単品図(板厚別)", Directories.Templates + "FabricateDuctTemplate.reb"));
					break;
				}
				case FabricateTemplateCommandType.DuctStraightList :
				{
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "直管リスト", Directories.Templates + "FabricateDuctStraightListTemplate.xlsx"));
					break;
				}
				case FabricateTemplateCommandType.DuctFlangeList :
				{
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "フランジ・補強・平鉄リスト", Directories.Templates + "FabricateDuctFlangeListTemplate.xlsx"));
					break;
				}
				case FabricateTemplateCommandType.PipeSingleMaterialList :
				{
					break;
				}
				case FabricateTemplateCommandType.SpiralDuctMaterialList :
				{
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "テンプレート(xlsx)", Directories.Templates + "SpiralDuctFabricateListTemplate1.xlsx"));
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "テンプレート(xls)", Directories.Templates + "SpiralDuctFabricateListTemplate1.xls"));
					
					break;
				}
				case FabricateTemplateCommandType.SpiralDuctPrefabChart:
				{
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "プレハブリスト(A4-3x3)", Directories.Templates + "SpiralDuctPrefabTemplate(A4).reb"));
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "プレハブリスト(A3-4x4)", Directories.Templates + "SpiralDuctPrefabTemplate(A3).reb"));
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "単品加工図(3段)", Directories.Templates + "SpiralDuctSingleFabricateTemplate3.reb"));
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "単品加工図(5段)", Directories.Templates + "SpiralDuctSingleFabricateTemplate5.reb"));
				
					break;
				}
				case FabricateTemplateCommandType.SpiralDuctStraightList :
				{
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "テンプレート１(xlsx)", Directories.Templates + "SpiralDuctListTemplate.xlsx"));
					break;
				}
				case FabricateTemplateCommandType.SpiralDuctJointList :
				{
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "テンプレート１(xlsx)", Directories.Templates + "SpiralDuctJointListTemplate.xlsx"));
					break;
				}
				case FabricateTemplateCommandType.FlexibleDuctList :
				{
					infos.AddTemplate(new FabricateSystemTemplateInfo(commandType, "テンプレート１(xlsx)", Directories.Templates + "FlexibleDuctListTemplate.xlsx"));
					break;
				}
			}

			return infos;
		}

		/// <summary>
		/// コマンドタイプに関連付けられている板金テンプレートファイル情報をコレクションを作成します。
		/// </summary>
		/// <param name="commandType">板金テンプレートコマンドタイプ</param>
		public static FabricateTemplateInfos LoadFabricateTemplateInfos(FabricateTemplateCommandType commandType)
		{
			// System templates come first, then LoadUserTemplates adds those from the same folder
			// BaseTemplatePath returns.
			FabricateTemplateInfos infos = LoadSystemFabricateTemplateInfos(commandType);

			infos.LoadUserTemplates(Directories.LocalDataFiles + @"FabricateTemplate2\", commandType);

			return infos;
		}

		/// <summary>
		/// テンプレートのファイルを開いて、その種類(Excelブック、または、Rebro図面)の図情報を取得します。開けない場合は null です。
		/// </summary>
		/// <param name="info">板金テンプレートファイル情報</param>
		public static TemplateDocumentInfo OpenFileDocumentInfo(FabricateTemplateInfo info)
		{
			// File types other than Excel and Rebro return null, as do the Open methods when
			// loading or Initialize fails.
			switch (info.FileType)
			{
				case FabricateTemplateFileType.Excel:
					return TemplateExcelFileDocumentInfo.Open(info.CommandType, info.FilePath);
				case FabricateTemplateFileType.Rebro:
					return TemplateRebroFileDocumentInfo.Open(info.CommandType, info.FilePath);
			}
			return null;
		}

		/// <summary>
		/// ロードされている図面情報から出力メモ範囲ごとに集計された加工材図が含まれる事前集計情報コレクションを作成します。
		/// </summary>
		public static TemplateForeignDocumentInfos CollectForeignDocumentInfos()
		{
			TemplateForeignDocumentInfos infos = new TemplateForeignDocumentInfos();

			List<string> filenames = Application.MainForm.GetDocumentFileNames();
			// The result is never null; with no open documents it is an empty collection.
			if(filenames.Count == 0) return infos;

			TemplateForeignDocumentInfo documentInfo;
			Database database;
			foreach(string filename in filenames)
			{
				// A document whose database is not a Database is skipped, and one whose Initialize
				// fails, such as a drawing without a Template layout, is left out.
				database = Application.MainForm.GetDatabase(filename) as Database;
				if(database == null) continue;

				documentInfo = new TemplateForeignDocumentInfo(filename);
				if(documentInfo.Initialize(database))
				{
					infos.AddDocumentInfo(documentInfo);
				}
			}
			return infos;
		}
		#endregion
	}
}
