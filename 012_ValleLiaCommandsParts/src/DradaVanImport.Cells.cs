using System;
using SpreadsheetGear;

namespace ValleLia.Commands.Parts
{
	public partial class DradaVanImport
	{
		/// <summary>
		/// The text a cell of the sheet shows; false, with an empty text, when there is no cell or
		/// it cannot be read.
		/// </summary>
		private bool TryGetCellText(IRange cell, ref string text)
		{
			text = "";
			if (cell == null)
				return false;
			try
			{
				text = cell.Text ?? "";
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Whether the export settings know the workbook's version: the refrigerant settings hold
		/// a History entry for it, which the row and column lookups read.
		/// </summary>
		private bool IsKnownExportExcelVersion()
		{
			if (this.xmlExportReader == null || string.IsNullOrEmpty(this.excelFileVersion))
				return false;
			string xpath = "//root:Excel[@name='DradaVanExport2']/root:RouteInfo" + string.Format("/root:History[@Ver=\"{0}\"]", this.EscapeForXPath(this.excelFileVersion));
			return this.xmlExportReader.SelectSingleNode(xpath) != null;
		}
	}
}
