using System;
using ValleLia.Entities;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Entities.Drawing;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 画像貼付処理
	/// </summary>
	public class AppendImage : Command
	{
		/// <summary>
		/// 初期化
		/// 継承元をオーバーライド
		/// </summary>
		public override Boolean OnInitialize( string[] cmd , string[] args , SelectEntity selectEntity )
		{
			//継承先で必要な初期化処理
			selectEntity.Clear();
			// This needs no selection. The entity selection is cleared and initialization always
			// succeeds.
			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// コマンド実行開始
		/// </summary>
		public override void OnStart()
		{
			// The command ends as soon as it starts and does nothing else.
			base.CommandEnd();
		}
		/// <summary>
		/// コマンド実行終了
		/// </summary>
		public override void OnEnd()
		{
		}
	}
}
