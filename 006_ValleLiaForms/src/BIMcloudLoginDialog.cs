/*
 * A modal login form that collects an account, a password, a remember-password flag and a server
 * address. Each public property reads or writes its control directly, so the values exist only in
 * the controls and are read after the dialog closes. The OK and Cancel buttons carry DialogResult
 * values, so clicking either ends ShowDialog with that result.
 */
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Forms
{
    /// <summary>
    /// BIMcloudのログインダイアログのクラスです。
    /// </summary>
    public class BIMcloudLoginDialog : System.Windows.Forms.Form, ValleLia.Tools.IHelpTopic
    {
        private ValleLia.Forms.Controls.ValueBox accountValueBox;
        private ValleLia.Forms.Controls.ValueBox passwordValueBox;
        private System.Windows.Forms.CheckBox rememberPasswordCheckBox;
        private ValleLia.Forms.Controls.ValueBox serverValueBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.ComponentModel.Container components = null;

        private string helpTopic = null;

        /// <summary>
        /// BIMcloudのログインダイアログのインスタンスを生成します。
        /// </summary>
        public BIMcloudLoginDialog()
        {
            // Set only after every setup step succeeds; the finally block uses it to dispose a
            // half-built form if any step throws, and the exception still propagates to the
            // caller.
            var createdCorectry = false;

            try
            {
                InitializeComponent();

                Application.DpiHelper.SetupDefaultFont(this);

                // The size after the designer layout and the font setup becomes the minimum, so
                // the dialog cannot be shrunk below its laid-out size.
                var size = this.Size;
                this.MinimumSize = size;
                // InitializeComponent leaves the border as None; it is replaced here, after
                // sizing, with a fixed dialog frame.
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                createdCorectry = true;
            }
            finally
            {
                if (!createdCorectry)
                    this.Dispose(true);
            }
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">
        /// マネージ リソースを破棄する場合は true。
        /// </param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // InitializeComponent never creates components, so it stays null and this check is
                // what prevents a null call.
                if (disposing && this.components != null)
                {
                    this.components.Dispose();
                }
            }
            finally
            {
                // Runs in finally so the base form and its child controls are still released if
                // disposing components throws.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Every control takes its text, position and size from the form's resources by name. The
        /// password box masks input with asterisks, and only Cancel is bound to the Escape key
        /// through CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(BIMcloudLoginDialog));
            this.accountValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.passwordValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.rememberPasswordCheckBox = new System.Windows.Forms.CheckBox();
            this.serverValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // accountValueBox
            // 
            resources.ApplyResources(this.accountValueBox, "accountValueBox");
            this.accountValueBox.Name = "accountValueBox";
            // 
            // passwordValueBox
            // 
            resources.ApplyResources(this.passwordValueBox, "passwordValueBox");
            this.passwordValueBox.Name = "passwordValueBox";
            this.passwordValueBox.PasswordChar = '*';
            // 
            // rememberPasswordCheckBox
            // 
            resources.ApplyResources(this.rememberPasswordCheckBox, "rememberPasswordCheckBox");
            this.rememberPasswordCheckBox.Name = "rememberPasswordCheckBox";
            this.rememberPasswordCheckBox.UseVisualStyleBackColor = true;
            // 
            // serverValueBox
            // 
            resources.ApplyResources(this.serverValueBox, "serverValueBox");
            this.serverValueBox.Name = "serverValueBox";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // BIMcloudLoginDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.serverValueBox);
            this.Controls.Add(this.rememberPasswordCheckBox);
            this.Controls.Add(this.passwordValueBox);
            this.Controls.Add(this.accountValueBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BIMcloudLoginDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// IHelpTopic.HelpTopic を取得または設定します。
        /// </summary>
        public string HelpTopic
        {
            get
            {
                return (this.helpTopic);
            }
            set
            {
                this.helpTopic = value;
            }
        }

        #region プロパティ

        /// <summary>
        /// アカウントを取得または設定します。
        /// </summary>
        public string Account
        {
            get
            {
                var value = this.accountValueBox.Value;

                // Keeps the form reachable until the control has been read.
                GC.KeepAlive(this);
                return (value);
            }
            set
            {
                this.accountValueBox.Value = value;

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// パスワードを取得または設定します。
        /// </summary>
        public string Password
        {
            get
            {
                var value = this.passwordValueBox.Value;

                GC.KeepAlive(this);
                return (value);
            }
            set
            {
                this.passwordValueBox.Value = value;

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// パスワードを保存するをオンにするかどうかを示す値を取得または設定します。
        /// </summary>
        public bool RememberPassword
        {
            // Marshals the flag as a single byte when the property is reached through interop.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                var value = this.rememberPasswordCheckBox.Checked;

                GC.KeepAlive(this);
                return (value);
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.rememberPasswordCheckBox.Checked = value;

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// サーバを取得または設定します。
        /// </summary>
        public string Server
        {
            get
            {
                var value = this.serverValueBox.Value;

                GC.KeepAlive(this);
                return (value);
            }
            set
            {
                this.serverValueBox.Value = value;

                GC.KeepAlive(this);
            }
        }

        #endregion
        /// <summary>
        /// IHelpTopic.GetHelpTopic() の実装です。
        /// </summary>
        public virtual string GetHelpTopic()
        {
            // An empty topic is normalized to null, so callers only ever see null or a non-empty
            // topic.
            if (string.IsNullOrEmpty(this.HelpTopic))
            {
                GC.KeepAlive(this);
                return (null);
            }
            return (this.HelpTopic);
        }
    }
}
