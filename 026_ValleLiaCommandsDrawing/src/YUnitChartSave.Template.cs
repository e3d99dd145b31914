using System.Collections.Generic;
using System.IO;
using ValleLia.Databases;

namespace ValleLia.Commands.Drawing
{
	public partial class YUnitChartSave
	{
		/// <summary>
		/// Reads the drawing file and takes the texts that start with prefix out of it (as FabricateCommand does for
		/// a file name); an unreadable file gives an empty list.
		/// </summary>
		/// <param name="fileName">図面ファイルのファイル名とパス</param>
		/// <param name="prefix">抽出する変数文字列に適用するプレフィックス</param>
		public List<string> ExtractTemplateTextsAtRebroFile(string fileName, string prefix)
		{
			DatabaseFile databaseFile = ((ValleLia.Databases.ProtectedClassManager)ValleLia.Application.ProtectedClassManager).NewDatabaseFile();
			DatabaseFile.ReadResult readResult;
			using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				readResult = databaseFile.Read(fileStream, false, false, null, true, true, false);
			}
			if (readResult == DatabaseFile.ReadResult.OK && databaseFile.Entities != null)
				return ExtractTemplateTextsAtRebroFile(databaseFile, prefix);
			return new List<string>();
		}
	}
}
