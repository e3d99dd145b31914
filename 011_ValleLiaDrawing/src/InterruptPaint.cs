using System;
using System.Drawing;

namespace ValleLia.Drawing
{
    /// <summary>
    /// 描画の途中割り込みを管理するクラスです。
    /// </summary>
    public partial class InterruptPaint
    {


        /// <summary>
        /// 経過時間をミリ秒単位で取得します。
        /// </summary>
        /// <returns>経過時間(ミリ秒)</returns>
        private int clock()
        {
            // TickCount wraps roughly every 24.9 days; the elapsed check below subtracts two
            // values, so one wrap between them still gives the right elapsed count.
            return Environment.TickCount;
        }

        /// <summary>
        /// フラッシュ有無を管理するクロック番号を格納します 
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        private int clk;
        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public InterruptPaint()
        {
            this.clk = this.clock();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// DrawingPanelを格納します。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public DrawingPanel DrawingPanel;
        /// <summary>
        /// 描画オブジェクトで使用するGraphicsオブジェクトを格納します。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public Graphics PaintGraphics;
        /// <summary>
        /// BufferedGraphics
        /// </summary>
        /// <remarks>.NETリファレンスBufferedGraphics Class
        /// 参照
        /// usage historyへ</remarks>
        public BufferedGraphics DrawBufferedGraphics;
        /// <summary>
        /// BufferedGraphics
        /// </summary>
        /// <remarks>代理で描画するオブジェクトに使用するBufferedGraphicsオブジェクトを格納します。
        /// </remarks>
        /// <remarks>usage historyへ</remarks>
        public BufferedGraphics TempBufferedGraphics;
        /// <summary>
        /// 再描画頻度を格納します。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public int FlushClock;
        /// <summary>
        /// 描画を中断する場合はtrueを格納します。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public bool Cancel;
        /// <summary>
        /// フラッシュ時間の間隔を超過しているかどうか
        /// </summary>
        /// <returns>trueなら超過している</returns>
        /// <remarks>usage historyへ</remarks>
        public bool IsFlushTimeOver() {
            // Once cancelled, no flush is requested, so a cancelled repaint does not keep pushing
            // partial frames to the screen.
            if(Cancel) {
                return false;
            }
            int clk = this.clk;
            // FlushClock is the interval in milliseconds. Example: with FlushClock 200, the result
            // turns true once more than 200 ms have passed since the last flush or reset.
            return (this.clock() - clk > this.FlushClock) ? true : false;
        }
        /// <summary>
        /// 描画バッファをペイントに転送し、レイヤを再描画します。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public void Flush()
        {
            // The order matters: the drawing buffer is copied to the temp buffer, the panel draws
            // its window content on top, and only then is the result shown on screen.
            this.DrawBufferedGraphics.Render(this.TempBufferedGraphics.Graphics);
            this.DrawingPanel.DrawWindow(this.TempBufferedGraphics.Graphics);
            this.TempBufferedGraphics.Render(this.PaintGraphics);
            // Lets pending window messages run during a long repaint, which is how Cancel can be
            // set partway through.
            this.PumpMessage();
            // The interval restarts after the flush is finished, so time spent flushing does not
            // count toward the next interval.
            this.clk = this.clock();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// フラッシュクロックを再計算します。
        /// </summary>

        public void ResetClock()
        {
            // Call this when a repaint starts, so the first flush comes one full interval later.
            this.clk = this.clock();
            GC.KeepAlive(this);
        }

    }
}
