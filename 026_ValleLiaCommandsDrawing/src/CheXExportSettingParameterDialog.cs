/*
 * Gives the shared export parameter dialog the CheX file name, history key, folder key, file
 * filter and default extension.
 */
namespace ValleLia.Commands.Drawing
{
	/// ----------------------------------------------------------------------------
	///	<summary>
	/// CheX設定値ファイル書出しパラメタダイアログ
	/// </summary>
	/// <remarks>
	/// 取り扱い注意：
	/// 登録時の拡張子とファイル名を CheXExportSettingPanel から参照する。
	/// 共通部はこのクラスで記述し、個別部はコードジェネレータで作成している
	/// </remarks>
	/// ----------------------------------------------------------------------------
	public class CheXExportSettingParameterDialog : PropertyExportSettingParameterDialog
	{
		protected override string GetFileName()
		{
			// 登録時の拡張子とファイル名
			return "CheXExport.dat";
		}
		protected override string GetHistoryKey()
		{
			// 履歴のキー名
			return "Cmd.Drawing.PropertyExport.CheX.History";
		}
		protected override string GetLoadDir()
		{
			// ディレクトリのキー名
			return "RebroPropertyExportParameterDlg.CheX.SaveFolder";
		}
		protected override string GetFilter()
		{
			// The filter text is "description|pattern" and must agree with GetDefaultExt.
			return "Rebro CheX連携設定ファイル (*.RebroCheXExport)|*.RebroCheXExport";
		}
		protected override string GetDefaultExt()
		{
			// Returned without a leading dot, matching the filter's pattern.
			return "RebroCheXExport";
		}
	}
}
