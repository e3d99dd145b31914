/*
 * Shows an HTML help page in a small tool window that acts as a drop-down, with a WebBrowser
 * docked inside a panel. Setting PageName loads the page from the help directory and grows the
 * window to at least that page's size in device pixels. The browser ignores input until
 * EnabledBrowser is set, because its panel starts disabled. Each finished load scales the page
 * body by the DPI ratio. Links that ask for a new window are opened in an external process
 * instead.
 */
#pragma warning disable 1591
#pragma warning disable 618

using System;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Math;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// ドロップダウンウィンドウであることを意味づけたFormクラスです。
    /// </summary>
    public class DropDownFormHelp : Form
    {
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.Panel panel1;
        private System.ComponentModel.Container components = null;

        public DropDownFormHelp()
        {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.AllowWebBrowserDrop = false;
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScrollBarsEnabled = false;
            this.webBrowser1.Size = new System.Drawing.Size(148, 68);
            this.webBrowser1.TabIndex = 1;
            this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.WebBrowser1_DocumentCompleted);
            this.webBrowser1.NewWindow += new System.ComponentModel.CancelEventHandler(this.WebBrowser1_NewWindow);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.webBrowser1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Enabled = false;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(148, 68);
            this.panel1.TabIndex = 2;
            // 
            // DropDownFormHelp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(148, 68);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DropDownFormHelp";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        ///  開くページ名称の設定
        /// </summary>
        public string PageName
        {
            set
            {
                // The help directory string is joined directly to the name and ".html", so any
                // path separator must already end that string. The size checks below only ever
                // enlarge the window, so a smaller page keeps the size left by an earlier, larger
                // one.
                webBrowser1.Url = new Uri(Application.Directories.Helps + value + ".html");
                var deviceSize = Application.HelpIcon.get_Size(value);
                deviceSize = Application.DpiHelper.ToDevice(deviceSize);
                if (this.Width < deviceSize.Width)
                {
                    this.Width = deviceSize.Width;
                }
                if (this.Height < deviceSize.Height)
                {
                    this.Height = deviceSize.Height;
                }
            }
        }


        /// <summary>
        ///  ブラウザ使用可否の設定
        /// </summary>
        public bool EnabledBrowser
        {
            get => panel1.Enabled;
            // A disabled panel blocks input to its child controls, so the browser cannot be
            // clicked or scrolled while this is false.
            set => panel1.Enabled = value;
        }

        /// <summary>
        /// キー入力処理
        /// </summary>
        /// <param name="keyData">キー</param>
        /// <returns>処理の成功、不成功</returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// ドロップダウンウィンドウを表示する際の処理を行います。
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The form manager tracks the open drop-down from the moment it is shown until
            // OnClosed removes it.
            Application.FormManager.AddDropDown(this);
        }

        /// <summary>
        /// ドロップダウンウィンドウを閉じる際の後処理を行います。
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            Application.FormManager.Remove(this);
        }


        private void WebBrowser1_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The new window is always cancelled, and the browser's current status text is passed
            // to Process.Start. If that fails, an error box shows the exception message together
            // with that text.
            e.Cancel = true;
            try
            {
                System.Diagnostics.Process.Start(webBrowser1.StatusText);
            }
            catch (Exception ex)
            {
                Application.MessageBox.ShowError(ex.Message, webBrowser1.StatusText);
            }
        }

        private void WebBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // The zoom percentage is the ratio of device DPI to logical DPI, times 100. For
            // example, 144 and 96 give 150, which produces "zoom:150%".
            UInt32 zoom = (UInt32)(Application.DpiHelper.DeviceDpi * 100 / Application.DpiHelper.LogicalDpi);
            string css = "zoom:{0}%";
            this.webBrowser1.Document.Body.Style = string.Format(css, zoom);
        }
    }
}

#pragma warning restore 1591
#pragma warning restore 618
