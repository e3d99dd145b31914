/*
 * Runs a one-shot command on a viewport named by #ID. Initialization requires a non-zero ID that
 * resolves to a viewport entity. Starting the command flushes pending entity updates and ends it
 * immediately.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using System;

namespace ValleLia.Commands.Drawing
{
    public class ViewportArchDisplay : Command
    {
        /// <summary>
        /// 対象のビュー
        /// </summary>
        private Viewport viewport;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ViewportArchDisplay()
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="cmd">[0]=Command</param>
        /// <param name="args">[1]=#ID</param>
        /// <param name="selectEntity">選択要素</param>
        /// <returns>初期化したか</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The selection is cleared before the argument checks, so it is gone even when
            // initialization fails.
            selectEntity.Clear();

            if (args.Length < 2)
            {
                GC.KeepAlive(this);

                return false;
            }

            uint id = StringConvert.ToUInt32(args[1]);
            if (id == 0)
            {
                GC.KeepAlive(this);

                return false;
            }

            this.viewport = this.FindEntity(id) as Viewport;
            // Initialization succeeds only when the ID names a viewport entity. Other entity types
            // yield null from the as-cast.
            return this.viewport != null;
        }

        /// <summary>
        /// 開始
        /// </summary>
        public override void OnStart()
        {
            this.FlushUpdateEntities();

            // コマンドを終了 --> データベースに保存される
            this.CommandEnd();
        }

        /// <summary>
        /// 終了
        /// </summary>
        public override void OnEnd()
        {
        }
    }
}
