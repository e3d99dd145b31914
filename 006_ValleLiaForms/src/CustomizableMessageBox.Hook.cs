using System;
using System.Runtime.InteropServices;

namespace ValleLia.Forms
{
    public partial class CustomizableMessageBox
    {
        private const int WH_CBT = 5;

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookFunc lpfn, IntPtr hInstance, int threadId);

        [DllImport("kernel32.dll")]
        private static extern int GetCurrentThreadId();

        /// <summary>
        /// フック開始: this thread's next window activation (the message box) goes to HookProc,
        /// which sets the button texts and removes the hook. The delegate is pinned in gchHook until
        /// EndHook so that it is not collected while the hook is set. Where user32 is missing (not
        /// Windows) no hook is set and the buttons keep their standard texts.
        /// </summary>
        private void BeginHook()
        {
            EndHook();
            HookFunc hookFunc = new HookFunc(this.HookProc);
            gchHook = GCHandle.Alloc(hookFunc);
            try
            {
                hHook = SetWindowsHookEx(WH_CBT, hookFunc, IntPtr.Zero, GetCurrentThreadId());
            }
            catch (DllNotFoundException)
            {
                hHook = IntPtr.Zero;
            }
            catch (EntryPointNotFoundException)
            {
                hHook = IntPtr.Zero;
            }
        }
    }
}
