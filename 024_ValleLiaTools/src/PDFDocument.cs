/*
 * Wraps a native document pointer together with the filename and password it was opened with, and
 * exposes both as read-only properties. Teardown goes through Close, which both Dispose and the
 * finalizer call. Dispose then suppresses finalization, so the garbage collector does not close a
 * disposed instance a second time.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime;
using System.Runtime.ExceptionServices;
using PDFXCore;

namespace ValleLia.Tools
{
    /// <summary>
    /// PDFのドキュメントを扱うクラス
    /// </summary>
    public partial class PDFDocument : IDisposable
    {
        /// <summary>
        /// Native document pointer, set to null at construction.
        /// </summary>
        private unsafe IPXC_Document* pDocument;
        private String password;
        private String filename;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public unsafe PDFDocument()
        {
            pDocument = null;
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~PDFDocument()
        {
            Close();
        }

        /// <summary>
        /// パスワード
        /// </summary>
        public String Password
        {
            get
            {
                return password;
            }
        }

        /// <summary>
        /// ファイル名
        /// </summary>
        public String Filename
        {
            get
            {
                return filename;
            }
        }

        /// <summary>
        /// オープンした時の結果
        /// </summary>
        public enum OpenResult : int
        {
            Success = 0,            // オープンに成功した
            Error = 1,              // オープンに失敗した
            PasswordError = 2,      // パスワードが間違ってる
            // 呼び出し側が使う項目
            Failed = Error,
            NeedPassword = PasswordError,
        }

        /// <summary>
        /// インスタンスを破棄する
        /// </summary>
        /// <param name="disposing"></param>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Both branches call Close, so the disposing flag does not change what happens.
            if (disposing)
            {
                Close();
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// インスタンスを破棄する
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            // Keeps the instance reachable until after SuppressFinalize, so the finalizer cannot
            // start while Dispose is still running.
            GC.KeepAlive(this);
        }
    }
}
