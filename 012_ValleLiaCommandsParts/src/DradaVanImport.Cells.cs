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
	}
}
