/*
 * Configures the shared property import for CheX CSV files. It stops early with an error message
 * when the CheX add-in is not active, and supplies the title, folder key, filter, import type and
 * dialog size key.
 */
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	public class CheXImport : PropertyImport
	{
		#region " CheX アドイン動作確認チェック "
		protected override bool EnableAddin()
		{
			// Returning false here reports the add-in as unavailable to the shared import.
			if (!Info.CheXAddin)
			{
				ValleLia.Application.Message.Error("アドインの追加を行ってください。");
				return false;
			}
			return true;
		}
		#endregion

		#region " ファイルのインポート"
		/// <summary>フォームタイトルの取得</summary>
		protected override string GetTitle()
		{
			return "CheXからの読み込み";
		}
		protected override string GetLoadDir()
		{
			return "Cmd.Drawing.CheXImport.Directory";
		}
		protected override string GetFilter()
		{ 
			return "CSV（カンマ区切り）(*.csv)|*.csv";
		}
		/// <summary>
		/// Selects the CheX import mode of PropertyImportDialog.
		/// </summary>
		protected override ValleLia.Commands.Drawing.PropertyImportDialog.ImportTypes GetType()
		{
			return ValleLia.Commands.Drawing.PropertyImportDialog.ImportTypes.CheX;
		}
		protected override string GetDialogKey()
		{
			return "Cmd.Drawing.CheXImport.PropertyImportDialog.Size";
		}
		#endregion
	}
}
