namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 図枠情報ロードコマンド
    /// </summary>
    public class FrameLoad : Command
    {
        /// <summary>
        /// 図枠情報ロードコマンドのインスタンスを初期化する
        /// </summary>
        public FrameLoad() : base() { }

        /// <summary>
        /// コマンド初期化処理。選択図形のない状態から入る
        /// </summary>
        /// <param name="cmd">キーボードから入力した文字列</param>
        /// <param name="args">スペース又はカンマで区切った引数文字列の配列</param>
        /// <param name="selectEntity">選択図形のリスト</param>
        /// <returns>初期化成功時は true</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The command never works on a selection, so whatever was selected is dropped.
            selectEntity.Clear();

            return true;
        }

        /// <summary>
        /// 図枠情報ロード開始。
        /// 現在アクティブなレイアウトに図枠情報をロードして終了
        /// </summary>
        public override void OnStart()
        {
            // Updated entities are flushed only when the load reports success. The command ends
            // either way.
            if (this.LoadFrame(this.CurrentLayoutID))
            {
                FlushUpdateEntities();
            }
            CommandEnd();
        }

        /// <summary>
        /// ロード終了
        /// </summary>
        public override void OnEnd()
        {
        }
    }
}
