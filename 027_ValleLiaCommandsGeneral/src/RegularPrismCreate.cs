/*
 * Starts the regular prism command: OnInitialize always succeeds and OnStart immediately hands off
 * to the 3D-figure command named "Cmd.General.Figure3DCreate.RegularPrism" through
 * MainForm.OnCommand. The class keeps no state of its own, and OnEnd has nothing to release.
 */
using System;

using static ValleLia.Application;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 正多面体作図コマンドクラス
    /// </summary>
    public class RegularPrismCreate : Command
    {
        #region メソッド

        /// <summary>
        /// コマンドの初期化と作図操作オブジェクトの取得を行う
        /// 初期化に失敗した場合はコマンド処理は実行されない
        /// </summary>
        /// <param name="cmd">コマンド文字列</param>
        /// <param name="args">コマンド引数</param>
        /// <param name="selectEntity">編集対象図形</param>
        /// <returns>初期化成功の有無</returns>
        public override bool OnInitialize(String[] cmd, String[] args, SelectEntity selectEntity)
        {
            return true;
        }

        /// <summary>
        /// コマンド開始時の1回のみ呼び出される
        /// </summary>
        public override void OnStart()
        {
            String itemName = "Cmd.General.Figure3DCreate.RegularPrism";
            // The whole drawing workflow lives in the command started here; this class only routes
            // to it.
            MainForm.OnCommand(itemName);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コマンド終了時に1回だけ呼ばれる
        /// </summary>
        public override void OnEnd()
        {
        }
        #endregion
    }
}
