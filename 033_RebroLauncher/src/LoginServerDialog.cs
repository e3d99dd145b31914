/*
 * Modal settings form that edits the main login server and an optional sub login server (host,
 * port, https or http) held in a Settings object. The constructor copies the settings into the
 * controls through the typed properties, and hides the sub server panel when no sub server is
 * stored. Closing with OK writes the properties back and calls Settings.Save. While the user
 * types, ServerChangedHandler keeps OK enabled only for a valid host and port. Switching between
 * https and http rewrites the port to 443 or 80.
 */
using System;
using System.Windows.Forms;

namespace RebroLauncher
{
	public partial class LoginServerDialog : Form
	{
        /// <summary>
        /// InitializeComponent must run first because LoadSettings writes into the controls, and
        /// settings must be assigned before LoadSettings reads it.
        /// </summary>
        public LoginServerDialog(Settings settings)
		{
            InitializeComponent();

            this.settings = settings;

            // Filling the text boxes fires TextChanged, so ServerChangedHandler sets the OK button
            // state for the loaded values whenever the text actually changes.
            LoadSettings();
        }

        public string Server
        {
            get
            {
                return this.serverTextBox.Text;
            }
            set
            {
                this.serverTextBox.Text = value;
            }
        }

        public int Port
        {
            get
            {
                int result;
                // Text that is not a number, including empty text, reads as 0, which InvalidPort
                // rejects.
                if (int.TryParse(this.portTextBox.Text, out result))
                {
                    return result;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                // An out-of-range value is shown as an empty box instead of a number; for example
                // 0 or 70000 gives empty text, which then reads back as 0.
                if (InvalidPort(value))
                {
                    this.portTextBox.Text = string.Empty;
                }
                else
                {
                    this.portTextBox.Text = value.ToString();
                }
            }
        }

        public bool UseSsl
        {
            get
            {
                return this.httpsRadioButton.Checked;
            }
            set
            {
                // Both buttons sit in mainPanel, so checking http unchecks https, and that
                // unchecking is what fires UseSslChangedHandler.
                if (value)
                {
                    this.httpsRadioButton.Checked = true;
                }
                else
                {
                    this.httpRadioButton.Checked = true;
                }
            }
        }
        
        public string SubServer
        {
            get
            {
                return this.subServerTextBox.Text;
            }
            set
            {
                this.subServerTextBox.Text = value;
            }
        }

        public int SubPort
        {
            get
            {
                int result;
                if (int.TryParse(this.subPortTextBox.Text, out result))
                {
                    return result;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (InvalidPort(value))
                {
                    this.subPortTextBox.Text = string.Empty;
                }
                else
                {
                    this.subPortTextBox.Text = value.ToString();
                }
            }
        }

        public bool SubUseSsl
        {
            get
            {
                return this.subHttpsRadioButton.Checked;
            }
            set
            {
                if (value)
                {
                    this.subHttpsRadioButton.Checked = true;
                }
                else
                {
                    this.subHttpRadioButton.Checked = true;
                }
            }
        }

        /// <summary>
        /// Supplied by the caller; it is read at construction, and written and saved only when the
        /// dialog closes with OK.
        /// </summary>
        private Settings settings;

        // 設定の読み込みと保存
        private void LoadSettings()
        {
            //---ログインサーバー
            this.Server = this.settings.LoginServer;
            this.Port = this.settings.LoginPort;
            // This can fire the https CheckedChanged event, but UseSslChangedHandler ignores it
            // before the form is shown, so the loaded port is kept.
            this.UseSsl = this.settings.LoginUseSsl;

            //---サブログインサーバー
            this.SubServer = this.settings.SubLoginServer;
            this.SubPort = this.settings.SubLoginPort;
            this.SubUseSsl = this.settings.SubLoginUseSsl;

            // The stored sub server is tested here, which agrees with the text box that was just
            // filled from it.
            if (string.IsNullOrEmpty(this.settings.SubLoginServer))
            {
                //---サブサーバーがなければサブサーバー入力パネルはタブ順序から外す
                this.subPanel.Visible = false;
                // Disabling the panel also makes its child text boxes report Enabled false, which
                // SaveSettings uses to skip the sub server.
                this.subPanel.Enabled = false;

                // Removing the panel's height (70 in the designer) shrinks the client area from
                // 190 to 120, and the bottom-right anchored buttons move up into the freed space.
                int offset = this.subPanel.Height;

                //---ウィンドウの高さを縮めておく
                this.Height = this.Height - offset;
            }
        }

        private void SaveSettings()
        {
            //---ログインサーバー
            this.settings.LoginServer = this.Server;
            this.settings.LoginPort = this.Port;
            this.settings.LoginUseSsl = this.UseSsl;

            //---サブログインサーバー
            if (this.subServerTextBox.Enabled)
            {
                // Reached only when the sub panel is shown; while it is hidden the stored sub
                // server values stay untouched.
                this.settings.SubLoginServer = this.SubServer;
                this.settings.SubLoginPort = this.SubPort;
                this.settings.SubLoginUseSsl = this.SubUseSsl;
            }

            //---設定を保存
            this.settings.Save();
        }

        private bool InvalidPort(int port)
        {
            // Valid ports are 1 to 65535; 0, negative values and larger values are rejected.
            if (port <= 0 || port > 65535)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        // サーバー入力欄でEnterキーが押されても閉じずに
        // 次のコントロールへ移動する
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Only the main server box is treated specially; Enter in any other control goes to
            // the base handling, which presses the AcceptButton (OK) when it is enabled.
            if (keyData == Keys.Enter)
            {
                TextBox serverTextBox = this.serverTextBox;
                if (this.ActiveControl == serverTextBox)
                {
                    this.SelectNextControl(serverTextBox, true, true, true, true);
                    // Returning true marks the key as handled, so the dialog does not close.
                    return true;
                }
            }

            return base.ProcessDialogKey(keyData);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The base call runs FormClosing subscribers first, so they can cancel before anything
            // is saved.
            base.OnFormClosing(e);

            if (e.Cancel)
            {
                return;
            }

            // Closing through Cancel, Escape or the window's close box leaves DialogResult other
            // than OK, so the settings stay unchanged.
            if (this.DialogResult == DialogResult.OK)
            {
                this.SaveSettings();
            }
        }

        private void ServerChangedHandler(object sender, EventArgs e)
        {
            // OK is switched off first and switched back on only if every check below passes, so
            // each early return leaves it disabled.
            this.okButton.Enabled = false;

            //---ログインサーバー
            if (string.IsNullOrEmpty(this.Server))
            {
                return;
            }
            // CheckHostName accepts DNS names and IPv4 or IPv6 literals; text such as a name
            // containing spaces returns Unknown.
            if (Uri.CheckHostName(this.Server) == UriHostNameType.Unknown)
            {
                return;
            }
            if (InvalidPort(this.Port))
            {
                return;
            }

            //---サブログインサーバー
            if (!string.IsNullOrEmpty(this.SubServer))
            {
                // An empty sub server skips these checks, so a sub server is optional, but once
                // one is typed it must have a valid host and port.
                if (Uri.CheckHostName(this.SubServer) == UriHostNameType.Unknown)
                {
                    return;
                }
                if (InvalidPort(this.SubPort))
                {
                    return;
                }
            }

            this.okButton.Enabled = true;
        }

        private void UseSslChangedHandler(object sender, EventArgs e)
        {
            // This skips the events raised while LoadSettings runs in the constructor, before the
            // form is shown.
            if (!this.IsHandleCreated || !this.Visible)
            {
                return;
            }

            RadioButton target = sender as RadioButton;
            if (target == null)
            {
                return;
            }

            // Only the https buttons are wired to this handler; choosing http reaches it through
            // the https button becoming unchecked, hence the Checked test. For example, clicking
            // http sets Port to 80, whose TextChanged reruns ServerChangedHandler.
            if (target == httpsRadioButton)
            {
                if (target.Checked)
                {
                    this.Port = 443;
                }
                else
                {
                    this.Port = 80;
                }
            }
            else if (target == subHttpsRadioButton)
            {
                if (target.Checked)
                {
                    this.SubPort = 443;
                }
                else
                {
                    this.SubPort = 80;
                }
            }
        }

        private void LoginServerDialog_Load(object sender, EventArgs e)
		{
		}

	}
}
