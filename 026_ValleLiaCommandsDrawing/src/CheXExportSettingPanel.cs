/*
 * Supplies the CheX-specific file name, window-size key and parameter dialog to the shared
 * property export settings panel. It also restores and saves the selected list index under a CheX
 * key.
 */
using System;
using System.Windows.Forms;
using Forms = System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	public class CheXExportSettingPanel : PropertyExportSettingPanel
	{
		#region ' コンストラクタ
		public CheXExportSettingPanel() : base()
		{
		}
		#endregion
		#region "辺ノの作成"
		/// <summary>ファイル名・フィルタの作成</summary>
		protected override string GetFileName() 
		{
			return "CheXExport.dat";
		}
		/// <summary>ウインドウサイズ取得キー名の作成</summary>
		protected override string GetWindowSizeKey()
		{
			return "Cmd.Drawing.PropertyExportSettingPanel.CheX.Size";
		}
		/// <summary>専用ダイアログの作成</summary>
		protected override object GcnewDialog()
		{
			return new CheXExportSettingParameterDialog();
		}
		#endregion
		#region ' パラメータ取得・保管

		/// <summary>起動時に呼び出し</summary>
		public override void AcquireParameters()
		{
			// The list is filled first, so that propertySettings.Count is current for the range
			// check below.
			ListInit();
			// 情報の取得
			int selectIndex = 0;
			selectIndex = Parameters.GetInt32("CmdPanel.Drawing.PropertyExportSettingPanel.CheX" + ".SelectIndex", 0);
			// An out-of-range stored index is reset to 0. With 3 entries, a stored 5 becomes 0,
			// and a stored -1 also becomes 0. With an empty list, -1 stays because -1 >= 0 is
			// false.
			if ((selectIndex == -1 && this.propertySettings.Count > 0)
				|| selectIndex >= this.propertySettings.Count)
			{
				selectIndex = 0;
			}
			this.SelectIndex = selectIndex;
		}

		/// <summary>終了時に呼び出し</summary>
		public override void UpdateParameters()
		{
			// 情報の保存
			Parameters.SetInt32("CmdPanel.Drawing.PropertyExportSettingPanel.CheX" + ".SelectIndex", this.SelectIndex);
		}
		#endregion
	}
}
