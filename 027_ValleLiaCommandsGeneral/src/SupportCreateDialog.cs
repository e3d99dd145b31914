using System;
using System.Windows.Forms;

namespace ValleLia.Commands.General
{
	partial class SupportCreateDialog
	{
		/// <summary>
		/// tabControlMain のタブ番号(CommandID の "TabPlate"、"TabCounter" と同じ並び)
		/// </summary>
		public static class TabType
		{
			/// <summary>プレート</summary>
			public const int Plate = 0;
			/// <summary>受け架台</summary>
			public const int Counter = 1;
		}

		/// <summary>
		/// 本ダイアログの「FormClosed」イベントを処理します。選択中のパネルの値をパラメータへ書き戻し、
		/// ガイド描画用の Graphics を解放します。
		/// </summary>
		private void SupportCreateDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (panelParameter != null)
			{
				panelParameter.UpdateParameters();
			}
			if (guideGraphics != null)
			{
				guideGraphics.Dispose();
				guideGraphics = null;
			}
		}
	}
}
