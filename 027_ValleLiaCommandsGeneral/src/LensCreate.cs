using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using System;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// フィギュア｜３Ｄ図形の作図時処理クラス
	/// </summary>
	public class LensCreate : Command
	{
		/// <summary>
		/// レンズ作図コマンドクラスを初期化します
		/// </summary>
		public LensCreate()
		{
		}

		/// <summary>
		/// コマンドの初期化時処理を行います
		/// </summary>
		/// <param name="cmd">実行するコマンドです</param>
		/// <param name="args">先行して指定した引数です</param>
		/// <param name="selectEntity">対象要素です</param>
		/// <returns>終了する時はtrue､継続する時はfalse</returns>
		public override bool OnInitialize(string[] cmd, string[] args,SelectEntity selectEntity)
		{
			// The lens command returns true straight away and keeps no state of its own for the
			// later steps to use.
			return true;
		}

		/// <summary>
		/// コマンドの開始時処理を行います
		/// </summary>
		public override void OnStart()
		{
			// This command draws nothing itself. It only hands this key to the main form, so all
			// lens drawing happens in the command that the key starts.
			string key = "Cmd.General.Figure3DCreate.Lens";
			Application.MainForm.OnCommand(key);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// コマンドの終了時処理を行います
		/// </summary>
		public override void OnEnd()
		{
		}
	}
}
