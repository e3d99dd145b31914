/*
 * Command that creates a new layout. OnInitialize takes an optional insert position and tab group
 * from the arguments. OnStart passes them to CreateLayout through CreateLayoutArgs and then ends
 * the command.
 */
using System;

using static ValleLia.Application;
using ValleLia.Entities.Drawing;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
	public class LayoutCreate : Command
	{
		/// <summary>
		/// 挿入位置を示す番号
		/// </summary>
		private UInt32 id;

		/// <summary>
		/// レイアウトタブのグループ名
		/// </summary>
		private string group;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public LayoutCreate()
		{
		}

		/// <summary>
		/// コマンドの初期化です。
		/// </summary>
		/// <param name="cmd">コマンド</param>
		/// <param name="args">コマンドに続く引数</param>
		/// <returns>初期化の成功、不成功</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();

			// Without a second argument the insert position stays 0, and unlike LayoutCopy this
			// initialization always returns true.
			this.id = 0;
			if (args.Length >= 2)
			{
				this.id = StringConvert.ToUInt32(args[1]);
			}

			// Without a third argument, group keeps its current value, which is null on a new
			// instance.
			if (args.Length >= 3)
			{
				this.group = args[2];
			}

			return true;
		}

		/// <summary>
		/// コマンドの実行です。
		/// </summary>
		public override void OnStart()
		{
			this.OperationMessage = "レイアウトを作成します";

			CreateLayoutArgs args = new CreateLayoutArgs();
			args.InsertID = this.id;
			args.TabGroup = this.group;

			//レイアウトスクリプト 及び カレントレイアウトがグループ切り替えの場合は、
			//カレントレイアウトと同グループに追加するようにする。
			if (ValleLia.Application.Script.Start &&
			    !string.IsNullOrEmpty(this.CurrentLayoutTabGroup))
			{
				// This replaces both argument values, passing UInt32.MaxValue as the insert
				// position.
				args.InsertID = UInt32.MaxValue;
				args.TabGroup = this.CurrentLayoutTabGroup;
			}

			this.CreateLayout(args);

			this.CommandEnd();
		}
	}
}
