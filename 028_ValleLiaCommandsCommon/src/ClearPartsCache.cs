using System;
using System.Runtime.InteropServices;

using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;


namespace ValleLia.Commands.Common
{
	/// <summary>
	/// 部材キャッシュクリアコマンド
	/// </summary>
	public class ClearPartsCache : Command
	{
		/// <summary>
		/// 点指示
		/// </summary>
		SelectPoint selectPoint;
		
		public ClearPartsCache()
		{
		}

		/// <summary>
		/// コマンド初期化
		/// </summary>
		/// <param name="cmd">エイリアス文字列</param>
		/// <param name="args">引数</param>
		/// <param name="selectEntity">選択集合</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// コマンド開始
		/// </summary>
		public override void OnStart()
		{
			// The caches are cleared only after OK; Cancel still ends the command.
			if(MessageBox.Show("部材のキャッシュをクリアします", "部材のキャッシュクリア",
			                   System.Windows.Forms.MessageBoxButtons.OKCancel) ==
			   System.Windows.Forms.DialogResult.OK){
				ClearCachePartsSheets();
			}
			// The command always ends right after the dialog and takes no pointer input.
			CommandEnd();
		}
		
		/// <summary>
		/// コマンド終了
		/// </summary>
		public override void OnEnd()
		{
		}
		/// <summary>
		/// モード切り替え
		/// </summary>
		public override void OnModeChanged()
		{
			// selectPoint is never assigned in this class, so it is cleared only when the field
			// has been set before a mode change.
			if(selectPoint != null){
				selectPoint.Clear();
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 仮保存位置移動
		/// </summary>
		/// <param name="tempItem">仮保存点</param>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
		}
		
		/// <summary>
		/// 仮保存解除
		/// </summary>
		public override void OnLeavePoint()
		{
		}
		
		/// <summary>
		/// 仮保存→ポイント
		/// </summary>
		public override void OnSelectChangedPoint()
		{
		}
	}
}
