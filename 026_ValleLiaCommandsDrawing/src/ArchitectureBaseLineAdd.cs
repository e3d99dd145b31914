/*
 * A command that does no drawing of its own. On start it hands the architecture base line creation
 * command string to the main form, which runs it.
 */
using System;
using ValleLia.Entities;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Entities.Drawing;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 建築基準線作成処理
    /// </summary>
    public class ArchitectureBaseLineAdd : Command
    {
        /// <summary>
        /// 初期化
        /// 継承元をオーバーライド
        /// </summary>
        public override Boolean OnInitialize( string[] cmd , string[] args , SelectEntity selectEntity )
        {
            // No selection or argument handling is needed, so initialization always succeeds.
            return true;
        }
        /// <summary>
        /// コマンド実行開始
        /// </summary>
        public override void OnStart()
        {
            //建築基準線作成コマンド実行
            string cmd = "Cmd.Architecture.ArchiBaseLineCreate.Entity";
            // The work happens in the command the main form dispatches from this string.
            Application.MainForm.OnCommand(cmd);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// コマンド実行終了
        /// </summary>
        public override void OnEnd()
        {
        }
    }
}
