namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 図枠情報セーブコマンド
    /// </summary>
    public class FrameSave : Command
    {
        /// <summary>
        /// 図枠情報セーブコマンドのインスタンスを初期化する
        /// </summary>
        public FrameSave() : base() { }

        /// <summary>
        /// コマンド初期化処理。選択図形のない状態から入る
        /// </summary>
        /// <param name="cmd">キーボードから入力した文字列</param>
        /// <param name="args">スペース又はカンマで区切った引数文字列の配列</param>
        /// <param name="selectEntity">選択図形のリスト</param>
        /// <returns>初期化成功時は true</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Saving does not use a selection, so the current one is cleared.
            selectEntity.Clear();

            return true;
        }

        /// <summary>
        /// 図枠情報セーブ開始。
        /// 現在アクティブなレイアウトの図枠情報を保存して終了
        /// </summary>
        public override void OnStart()
        {
            // The result of the save is not checked. The command always ends right after it.
            this.SaveFrame(this.CurrentLayoutID);
            CommandEnd();
        }

        /// <summary>
        /// セーブ終了
        /// </summary>
        public override void OnEnd()
        {
        }
    }
}
