/*
 * Shows a completion message as soon as it starts and then ends itself, without reading or
 * changing any entity. OnEnd cancels any pending entity updates. Enter also ends the command,
 * Backspace does nothing, and both keys report as enabled.
 */
using System;

using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Tools;
using SNYK = System.Runtime.InteropServices.MarshalAsAttribute;
using UT = System.Runtime.InteropServices.UnmanagedType;
using DB = ValleLia.Databases;
using GD = System.Drawing.Graphics;

namespace ValleLia.Commands.Debug
{
    /// <summary>
    /// 設計記号の共有化に対応する為のファイル変換コマンド
    /// </summary>
    public class ConvertSharingSettingForDesignSymbol : Command
    {
        public ConvertSharingSettingForDesignSymbol()
        {
        }

        /// <summary>初期化</summary>
        /// <param name="cmd">コマンドラインで入力された文字列</param>
        /// <param name="args">入力された文字列を配列に変換</param>
        /// <param name="selectEntity">選択されている要素</param>
        [return: SNYK(UT.U1)]
        public override bool OnInitialize(string[] cmd,
                                          string[] args,
                                          SelectEntity selectEntity)
        {
            return true;
        }

        /// <summary>開始</summary>
        public override void OnStart()
        {
            // The message box is shown before CommandEnd, so the command finishes right after it.
            MessageBox.Show("正常終了！");
            base.CommandEnd();
        }

        /// <summary>終了</summary>
        public override void OnEnd()
        {
            // Pending entity updates are discarded rather than flushed when the command ends.
            base.CancelUpdateEntities();
        }

        /// <summary>Enterキーが押された</summary>
        public override void OnEnter()
        {
            base.CommandEnd();
        }

        /// <summary>Enter入力された後のコマンド状態</summary>
        /// <param name="status">コマンドの状態</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            // Keeps this command object reachable until the status has been set.
            GC.KeepAlive(this);
        }

        /// <summary>Backspaceキーが押された</summary>
        public override void OnBack()
        {
        }

        /// <summary>Backspace入力された後のコマンド状態</summary>
        /// <param name="status">コマンドの状態</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // Backspace is reported as enabled even though OnBack does nothing.
            status.Enabled = true;
            GC.KeepAlive(this);
        }
    }
}
