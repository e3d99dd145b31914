/*
 * Starts the architecture base line setting by passing a fixed command string to the main form's
 * command dispatcher, which does the actual work. Initialization always succeeds and needs nothing
 * from the selection or arguments, and the end step does nothing.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Web;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 建築線設定クラス
    /// </summary>
    public class ArchitectureBaseLineSetting : Command
    {
        SelectEntity selectEntity = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ArchitectureBaseLineSetting()
        {
        }

        /// <summary>
        /// コマンド初期化
        /// </summary>
        /// <param name="cmd">コマンド配列</param>
        /// <param name="args">引数配列</param>
        /// <param name="selectEntity">選択対象</param>
        /// <returns>初期化成功で真</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }

        /// <summary>
        /// コマンド開始
        /// </summary>
        public override void OnStart()
        {
            // This command keeps no state of its own; the handler for this command string in the
            // main form does the work.
            string csharpCmd = "Cmd.Architecture.ArchiBaseLineSettingCreate";
            ValleLia.Application.MainForm.OnCommand(csharpCmd);

            // Keeps this command object reachable until OnCommand has returned, so it cannot be
            // garbage collected while the forwarded command runs.
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// コマンド終了
        /// </summary>
        public override void OnEnd()
        {
        }
    }
}
