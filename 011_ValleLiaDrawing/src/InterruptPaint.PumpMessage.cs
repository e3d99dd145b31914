/*
 * Lets painting accept a cancel by handling queued window messages while drawing runs.
 */
namespace ValleLia.Drawing
{
    public partial class InterruptPaint
    {
        /// <summary>
        /// 溜まっているウィンドウメッセージを処理します（描画中の中断操作を受け付けるため）。
        /// </summary>
        private void PumpMessage()
        {
            System.Windows.Forms.Application.DoEvents();
        }
    }
}
