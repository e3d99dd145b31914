/*
 * Runs a one-shot command that sets a viewport's scale and ends at once. OnInitialize picks the
 * viewport through SetStartupViewport and, if args[2] holds a scale denominator, stores its
 * reciprocal as a direct value. OnStart backs up the viewport parameters, then either applies that
 * scale and commits it, or calls ReScaleViewport when no direct value was given, and then ends the
 * command.
 */
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// ビューポートの拡大縮小を行う。
    /// </summary>
    public class ViewportScale : ViewportCommand		
	{
        /// <summary>
        /// ビューポートの拡大縮小。
        /// </summary>
        double scale;

        /// <summary>
        /// コマンドライン指定有りか。
        /// </summary>
        bool isDirect;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ViewportScale()
        {
            this.isDirect = false;
        }

        /// <summary>
        /// 初期化。
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            base.OnInitialize(cmd, args, selectEntity);

            // ビューポートの指定
            if (SetStartupViewport(args) == false)
            {
                return false;
            }

            // 縮尺指定からの入力ならば取得しておく。
            if (args.Length >= 3)
            {
                // args[2] is a denominator, so an entry of 50 means a 1:50 scale.
                double denominator = StringConvert.ToDouble(args[2]);
                // A zero denominator would divide by zero, so initialization fails instead.
                if (denominator == 0) { return false; }

                // Example: a denominator of 50 gives a scale of 0.02.
                scale = 1 / denominator;
                isDirect = true;
            }

            return true;
        }

        /// <summary>
        /// 最初に１回だけ呼ばれます。
        /// </summary>
        public override void OnStart()
        {
            // 変更前のパラメータをバックアップします。
            BackupViewportParameter();

            // ビューポートの縮尺が設定されているなら処理する。
            if (isDirect)
            {
                // The direct scale goes straight onto the viewport; the scroll position is then
                // saved as its offset.
                viewport.Scale = scale;

                //
                // 今までのコードとの互換性のために、ビューポートのスクロールをセーブする処理
                //   を追加します。
                // このコードは、拡大縮小数値入力の処理を追加した時に行われました。
                // ビューポートのオフセットや有効枠の設定が、ビューポートの外部で行われているので
                //   不備があります。今までにビューポートのオフセットを設定した関数には
                //   このような処理がありませんので、互換性を守るためにこのコードを残しておきます。
                viewport.SaveOffsetByCurrentScrollPosition();
                // Commits the direct scale so it is kept, like any other entity update.
                FlushUpdateEntities();
            }
            else
            {
                // ビューポートの拡大縮小処理
                ReScaleViewport();
            }

            // コマンドの終了
            this.CommandEnd();
        }

        /// <summary>
        /// 終了します。
        /// </summary>
        public override void OnEnd()
        {
        }
    }
}
