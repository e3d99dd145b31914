/*
 * Draws nothing itself: on start it hands over to the main form's
 * Cmd.General.Figure3DCreate.CubeBend command, and its initialize and end steps do nothing.
 */
using System;
using System.Runtime.CompilerServices;

using static ValleLia.Application;
using ValleLia.Entities;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// 立体湾曲作図コマンドのコマンドクラスです。
	/// </summary>
	public class CubeBendCreate : Command
	{
		public CubeBendCreate()
		{
		}

		public override bool OnInitialize( string[] cmd, string[] args, SelectEntity selectEntity)
		{
			return true;
		}

		public override void OnStart()
		{
			// メインフォームのコマンド呼び出し
			string commandName = "Cmd.General.Figure3DCreate.CubeBend";
			MainForm.OnCommand(commandName);

			GC.KeepAlive( this );
		}

		public override void OnEnd()
		{
		}
	}
}
