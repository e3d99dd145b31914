/*
 * Disposes the equipment bar. When disposing, FinalProc runs first, and the finally block still
 * hands true to Form's Dispose, so child controls are released even if FinalProc throws. Otherwise
 * only the base cleanup runs.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Forms
{
    partial class SelectEntityEquipmentBar
    {
        /// <summary>
        /// すべてのリソースを解放します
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
                    // Runs before base.Dispose, while the child controls that base disposal tears
                    // down still exist.
                    this.FinalProc();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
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
