/*
 * Command that copies an existing layout. OnInitialize reads the source layout number from the
 * second argument. OnStart copies that layout, places the copy in the layout order next to the
 * source, flushes the updated entities and selects the new layout.
 */
using System;

using static ValleLia.Application;
using ValleLia.Entities.Drawing;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
	public class LayoutCopy : Command
	{
		/// <summary>
		/// コピーするレイアウトの番号
		/// </summary>
		private UInt32 id;
		
        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public LayoutCopy()
        {
            NonNotifyLink = true;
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

			this.id = 0;
			if (args.Length >= 2)
			{
				this.id = StringConvert.ToUInt32(args[1]);
			}

			GC.KeepAlive(this);

			// A missing argument or one that converts to 0 returns false, so 0 is never used as a
			// source layout.
			return this.id != 0;
		}

		/// <summary>
		/// コマンドの実行です。
		/// </summary>
		public override void OnStart()
		{
			NewLayoutInfo cri = this.CopyLayout(this.id);
			// If the copy returns null, ordering, flushing and selection are skipped, but the
			// command still ends.
			if (cri != null)
			{
				this.InsertLayoutOrder(this.id, cri.LayoutID);
				this.FlushUpdateEntities();
				this.SelectLayout(cri.LayoutID);
			}

			this.CommandEnd();
		}
	}
}
