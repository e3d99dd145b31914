/*
 * Opens the default pin list creation dialog through ModalDialog.Show when the command starts, and
 * ends the command once that call returns. The selection and command-line arguments are not used.
 */
using static ValleLia.Application;
using ValleLia.Commands;
using SNYK = System.Runtime.InteropServices.MarshalAsAttribute;
using UT = System.Runtime.InteropServices.UnmanagedType;

namespace ValleLia.Commands.Debug
{
    /// <summary>既定のピンリスト作成ダイアログを表示するコマンド</summary>
    public class CreateDefaultPinList : Command
    {
        public CreateDefaultPinList()
        {
        }

        /// <summary>初期化</summary>
        /// <param name="cmd">コマンドラインで入力された文字列</param>
        /// <param name="args">入力された文字列を配列に変換</param>
        /// <param name="selectEntity">選択されている要素</param>
        [return: SNYK(UT.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }

        /// <summary>開始</summary>
        public override void OnStart()
        {
            ModalDialog.Show(new CreateDefaultPinListDialog());

            // CommandEnd runs right after the dialog call, so the command never waits for Enter.
            base.CommandEnd();
        }
    }
}
