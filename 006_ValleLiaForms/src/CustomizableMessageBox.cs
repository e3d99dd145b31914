/*
 * Shows a message box through the application's MessageBox.Show and relabels its buttons with the
 * strings set in ButtonText. Show calls BeginHook before the box appears and EndHook in a finally
 * block. When HookProc sees HCBT_ACTIVATE, wParam is the activated window's handle. It then
 * overwrites the text of each standard button ID whose ButtonTexts property is non-null and ends
 * the hook, so the captions are set only once. In batch run mode Show returns Cancel without any
 * window, and FormManager.ShowMessageBox is true while a box is displayed. Dispose also calls
 * EndHook, releasing the hook handle and GCHandle.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Forms
{
    /// <summary>
    /// MessageBoxのボタンを任意に変更できるクラス
    /// </summary>
    public partial class CustomizableMessageBox : IDisposable
    {
        // ******************************************************************
        // 定数
        // ******************************************************************
        private const int HCBT_ACTIVATE = 5;
        /// <summary>
        /// These are the standard Win32 dialog control IDs of the message box buttons, passed as
        /// the item ID to SetDlgItemTextW.
        /// </summary>
        private const int IDOK = 1;
        private const int IDCANCEL = 2;
        private const int IDABORT = 3;
        private const int IDRETRY = 4;
        private const int IDIGNORE = 5;
        private const int IDYES = 6;
        private const int IDNO = 7;

        // ******************************************************************
        // 外部関数
        // ******************************************************************
        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        /// <summary>
        /// Forwards each hook call to the next hook in the chain.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Takes the text as a raw pointer, so SetButtonText copies the string to unmanaged memory
        /// itself.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool SetDlgItemTextW(IntPtr hDlg, int nIDDlgItem, IntPtr lpString);

        // ******************************************************************
        // デリゲート
        // ******************************************************************
        #region HookProc
        public delegate IntPtr HookFunc(int nCode, IntPtr wParam, IntPtr lParam);
        #endregion HookProc

        // ******************************************************************
        // フィールド
        // ******************************************************************
        #region private IntPtr hHook
        private IntPtr hHook = IntPtr.Zero;
        #endregion private IntPtr hHook          

        #region private GCHandle gchHook
        /// <summary>
        /// A default GCHandle reports IsAllocated as false, so EndHook can run before anything is
        /// allocated and free nothing.
        /// </summary>
        private GCHandle gchHook = new GCHandle();
        #endregion private GCHandle gchHook      

        #region private ButtonTexts buttonText
        /// <summary>
        /// A null property leaves that button's system caption unchanged.
        /// </summary>
        private ButtonTexts buttonText = new ButtonTexts();
        #endregion private ButtonTexts buttonText

        #region private string caption
        private string caption;
        #endregion private string caption        

        #region private string message
        private string message;
        #endregion private string message        

        #region private MessageBoxButtons buttons
        /// <summary>
        /// Defaults to a single OK button and no icon unless the caller sets Buttons and Icon.
        /// </summary>
        private MessageBoxButtons buttons = MessageBoxButtons.OK;
        #endregion private MessageBoxButtons buttons          

        #region private MessageBoxIcon icon
        private MessageBoxIcon icon = MessageBoxIcon.None;
        #endregion private MessageBoxIcon icon        

        // ******************************************************************
        // プロパティ
        // ******************************************************************
        #region public string Caption { get; set; }
        /// <summary>
        /// Caption取得また設定
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }
        #endregion public string Caption         

        #region public string Message { get; set; }
        /// <summary>
        /// Message取得また設定
        /// </summary>
        public string Message
        {
            get { return message; }
            set { message = value; }
        }
        #endregion public string Message         

        #region public MessageBoxButtons Buttons { get; set; }
        /// <summary>
        /// Buttons取得また設定
        /// </summary>
        public MessageBoxButtons Buttons
        {
            get { return buttons; }
            set { buttons = value; }
        }
        #endregion public MessageBoxButtons Buttons       

        #region public MessageBoxIcon Icon { get; set; }
        /// <summary>
        /// Icon取得また設定
        /// </summary>
        public MessageBoxIcon Icon
        {
            get { return icon; }
            set { icon = value; }
        }
        #endregion public MessageBoxIcon Icon         

        #region public ButtonTexts ButtonText { get; }
        /// <summary>
        /// ButtonText
        /// </summary>
        public ButtonTexts ButtonText
        {
            get
            {
                // Returns the same instance on each call, so captions are set through its
                // properties rather than by replacing it.
                return buttonText;
            }
        }
        #endregion public ButtonTexts ButtonText  

        /// <summary>
        /// ButtonTexts
        /// </summary>
        public class ButtonTexts
        {
            #region public string Ok
            /// <summary>
            /// Ok
            /// </summary>
            public string Ok { get; set; }
            #endregion public string Ok

            #region public string Cancel
            /// <summary>
            /// Cancel
            /// </summary>
            public string Cancel { get; set; }
            #endregion public string Cancel

            #region public string Abort
            /// <summary>
            /// Abort
            /// </summary>
            public string Abort { get; set; }
            #endregion public string Abort

            #region public string Retry
            /// <summary>
            /// Retry
            /// </summary>
            public string Retry { get; set; }
            #endregion public string Retry

            #region public string Ignore
            /// <summary>
            /// Ignore
            /// </summary>
            public string Ignore { get; set; }
            #endregion public string Ignore

            #region public string Yes
            /// <summary>
            /// Yes
            /// </summary>
            public string Yes { get; set; }
            #endregion public string Yes

            #region public string No
            /// <summary>
            /// No
            /// </summary>
            public string No { get; set; }
            #endregion public string No
        }


        // ******************************************************************
        // メソッド
        // ******************************************************************
        #region public void Dispose()
        /// <summary>
        /// 破棄処理
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Standard dispose pattern; all cleanup happens in EndHook.
            GC.SuppressFinalize(this);
        }
        #endregion public void Dispose()        

        #region protected virtual void Dispose(bool disposed)
        /// <summary>
        /// 破棄処理
        /// </summary>
        /// <param name="disposed"></param>
        protected virtual void Dispose(bool disposed)
        {
            // Releases any hook resources still held, for instances disposed without Show having
            // finished its own cleanup.
            this.EndHook();
        }
        #endregion protected virtual void Dispose(bool disposed)     

        #region public DialogResult Show()
        /// <summary>
        /// 表示
        /// </summary>
        /// <returns></returns>
        public DialogResult Show()
        {
            // In batch mode no window or hook is created, and the caller always gets Cancel.
            if (Info.RunModeIsBatch)
            {
                return DialogResult.Cancel;
            }
            // The flag is cleared in the finally block, so it is reset even if showing the box
            // throws.
            FormManager.ShowMessageBox = true;
            DialogResult result;
            // メッセージボックスのボタンの文字列を変更するフックをかける
            this.BeginHook();
            try
            {
                // Blocks until the user closes the box; HookProc runs on this thread when the box
                // is activated.
                result = MessageBox.Show(this.message, this.caption, buttons, icon);
            }
            finally
            {
                // フックの解除
                this.EndHook();

                FormManager.ShowMessageBox = false;
            }
            return result;
        }
        #endregion public DialogResult Show()        

        #region private void EndHook()
        /// <summary>
        /// フック解除
        /// </summary>
        private void EndHook()
        {
            // Either handle may be missing, so each is released only if it is present.
            if (hHook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(hHook);
            }
            if (gchHook.IsAllocated)
            {
                gchHook.Free();
            }
        }
        #endregion private void EndHook()     

        #region private IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam)
        /// <summary>
        /// フックプロシージャ
        /// </summary>
        /// <param name="nCode"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        private IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            //フックの解除を忘れないように注意
            if (nCode == HCBT_ACTIVATE)
            {
                // Each non-null text replaces one button's caption. The return value of
                // SetDlgItemTextW is ignored, so an ID whose button is absent from the current
                // Buttons set has no effect.
                if (buttonText.Ok != null)
                {
                    SetButtonText(wParam, IDOK, buttonText.Ok);
                }
                if (buttonText.Cancel != null)
                {
                    SetButtonText(wParam, IDCANCEL, buttonText.Cancel);
                }
                if (buttonText.Abort != null)
                {
                    SetButtonText(wParam, IDABORT, buttonText.Abort);
                }
                if (buttonText.Retry != null)
                {
                    SetButtonText(wParam, IDRETRY, buttonText.Retry);
                }
                if (buttonText.Ignore != null)
                {
                    SetButtonText(wParam, IDIGNORE, buttonText.Ignore);
                }
                if (buttonText.Yes != null)
                {
                    SetButtonText(wParam, IDYES, buttonText.Yes);
                }
                if (buttonText.No != null)
                {
                    SetButtonText(wParam, IDNO, buttonText.No);
                }
                // The hook is removed after the first activation, so later activations are not
                // altered.
                EndHook();
            }
            // Every hook code, including HCBT_ACTIVATE, is passed on to the next hook.
            return CallNextHookEx(hHook, nCode, wParam, lParam);
        }
        #endregion private IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam)    

        #region private void SetButtonText(IntPtr hWnd, int buttonID, string text)
        /// <summary>
        /// ボタン文字設定
        /// </summary>
        /// <param name="hWnd">ウィンドウハンドル</param>
        /// <param name="buttonID">ボタンID</param>
        /// <param name="text">文字</param>
        private void SetButtonText(IntPtr hWnd, int buttonID, string text)
        {
            IntPtr p;
            // Copies the text into unmanaged memory for SetDlgItemTextW; the finally block frees
            // it even when the call throws.
            p = Marshal.StringToHGlobalAuto(text);
            try
            {
                SetDlgItemTextW(hWnd, buttonID, p);
            }
            finally
            {
                if (p != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(p);
                }
            }
        }
        #endregion private void SetButtonText(IntPtr hWnd, int buttonID, string text)       
    }
}
