/*
 * Disposes the bar in two ways. With disposing true, FinalProc runs first, and the finally block
 * still passes true to the base Form, so the form's controls are released even if FinalProc
 * throws.
 */
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace ValleLia.Forms
{
    public partial class SelectEntityPropertyEquipmentBar
    {
        /// <summary>
        /// 後始末を実行する
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true、破棄しない場合は false</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(
            [MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.FinalProc();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path FinalProc is skipped and only the base cleanup runs.
                base.Dispose(false);
            }
        }

        /// <summary>
        /// 後始末処理
        /// </summary>
        private void FinalProc()
        {
        }
    }
}
