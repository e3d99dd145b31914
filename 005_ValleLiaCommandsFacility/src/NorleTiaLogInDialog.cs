/*
 * Collects an account address, password and install folder, preloads them from Parameters and
 * saves them back only when the dialog closes with OK. OnLoad fills the four properties, using a
 * Program Files based default path when none is stored. LoginButton_Click checks the address
 * format, a non-empty password and that the executable exists in the chosen folder before setting
 * OK. OnFormClosed then persists the values, storing the password through MainForm.EncryptString
 * only when remember is checked and an empty string otherwise. The folder button and link label
 * are side paths that change the path or open a web page.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Facility
{
	public class NorleTiaLogInDialog : Form
	{
		private System.Windows.Forms.Button loginButton;
		private System.Windows.Forms.Button cancelButton;
		private ValueBox mailAddressValueBox;
		private ValueBox passwordValueBox;
		private ValleLia.Forms.Controls.Label label1;
		private CheckBox rememberPasswordCheckBox;
		private ValleLia.Forms.Controls.Label label2;
		private ValueBox pathValueBox;
		private FlatButton selectPathButton;
		private ValleLia.Forms.Controls.Label label3;
		private LinkLabel webLinkLabel;

		/// <summary>
		/// 必要なデザイナー変数です。
		/// </summary>
		private System.ComponentModel.Container components;

		public NorleTiaLogInDialog()
		{
			//
			// デザイナ サポートに必要なメソッドです。
			// コード エディットで変更しないでください。
			//
			this.InitializeComponent();

			DpiHelper.SetupDefaultFont(this);

			// The border becomes fixed after the minimum size is recorded, replacing the
			// designer's None.
			this.MinimumSize = this.Size;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// コードエディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NorleTiaLogInDialog));
			this.loginButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.mailAddressValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.passwordValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.label1 = new ValleLia.Forms.Controls.Label();
			this.rememberPasswordCheckBox = new System.Windows.Forms.CheckBox();
			this.label2 = new ValleLia.Forms.Controls.Label();
			this.pathValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.selectPathButton = new ValleLia.Forms.Controls.FlatButton();
			this.label3 = new ValleLia.Forms.Controls.Label();
			this.webLinkLabel = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// loginButton
			// 
			resources.ApplyResources(this.loginButton, "loginButton");
			this.loginButton.Name = "loginButton";
			this.loginButton.UseVisualStyleBackColor = true;
			this.loginButton.Click += new System.EventHandler(this.LoginButton_Click);
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// mailAddressValueBox
			// 
			resources.ApplyResources(this.mailAddressValueBox, "mailAddressValueBox");
			this.mailAddressValueBox.Name = "mailAddressValueBox";
			// 
			// passwordValueBox
			// 
			resources.ApplyResources(this.passwordValueBox, "passwordValueBox");
			this.passwordValueBox.Name = "passwordValueBox";
			this.passwordValueBox.PasswordChar = '*';
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// rememberPasswordCheckBox
			// 
			resources.ApplyResources(this.rememberPasswordCheckBox, "rememberPasswordCheckBox");
			this.rememberPasswordCheckBox.Name = "rememberPasswordCheckBox";
			this.rememberPasswordCheckBox.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// pathValueBox
			// 
			resources.ApplyResources(this.pathValueBox, "pathValueBox");
			this.pathValueBox.Name = "pathValueBox";
			// 
			// selectPathButton
			// 
			resources.ApplyResources(this.selectPathButton, "selectPathButton");
			this.selectPathButton.FlatStyle = false;
			this.selectPathButton.Name = "selectPathButton";
			this.selectPathButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.selectPathButton.ButtonClick += new System.EventHandler(this.SelectPathButton_ButtonClick);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// webLinkLabel
			// 
			resources.ApplyResources(this.webLinkLabel, "webLinkLabel");
			this.webLinkLabel.Name = "webLinkLabel";
			this.webLinkLabel.TabStop = true;
			this.webLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.WebLinkLabel_LinkClicked);
			// 
			// NorleTiaLogInDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.webLinkLabel);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.selectPathButton);
			this.Controls.Add(this.pathValueBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.rememberPasswordCheckBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.passwordValueBox);
			this.Controls.Add(this.mailAddressValueBox);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.loginButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NorleTiaLogInDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// These properties read and write the controls directly, so values a caller assigns before
		/// the form loads are overwritten by the stored values in OnLoad.
		/// </summary>
		public string User
		{
			get
			{
				string value = this.mailAddressValueBox.Value;
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				this.mailAddressValueBox.Value = value;
				GC.KeepAlive(this);
			}
		}

		public string Password
		{
			get
			{
				string value = this.passwordValueBox.Value;
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				this.passwordValueBox.Value = value;
				GC.KeepAlive(this);
			}
		}

		public bool RememberPassword
		{
			get
			{
				bool value = this.rememberPasswordCheckBox.Checked;
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				this.rememberPasswordCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public string NorleTiaInstallPath
		{
			get
			{
				string value = this.pathValueBox.Value;
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				this.pathValueBox.Value = value;
				GC.KeepAlive(this);
			}
		}

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);

			// ProgramW6432 names the 64-bit Program Files folder even from a 32-bit process; when
			// it is missing or empty, the SpecialFolder value is used, which for a 32-bit process
			// can be the x86 folder.
			string programFilesFolderPath = Environment.GetEnvironmentVariable("ProgramW6432");
			if (string.IsNullOrEmpty(programFilesFolderPath))
			{
				programFilesFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			}
			string defaultNorleTiaInstallPath = Path.Combine(programFilesFolderPath, "Dorritor", "DK-BIMクライアント");
			this.User = Parameters.GetString("NorleTia.User", "");
			// The stored value goes through MainForm.DecryptString; when no password was
			// remembered, the stored value is the empty string that OnFormClosed wrote.
			this.Password = MainForm.DecryptString(Parameters.GetString("NorleTia.Password", ""));
			this.RememberPassword = Parameters.GetBoolean("NorleTia.RememberPassword", false);
			this.NorleTiaInstallPath = Parameters.GetString("NorleTia.InstallPath", defaultNorleTiaInstallPath);
			GC.KeepAlive(this);
		}

		protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e)
		{
			// Cancel or closing the window leaves all stored values untouched.
			if (this.DialogResult == DialogResult.OK)
			{
				Parameters.set_String("NorleTia.User", this.User);
				// With RememberPassword off, an empty string replaces any password stored earlier.
				Parameters.set_String("NorleTia.Password",
					this.RememberPassword ? MainForm.EncryptString(this.Password) : "");
				Parameters.set_Boolean("NorleTia.RememberPassword", this.RememberPassword);
				Parameters.set_String("NorleTia.InstallPath", this.NorleTiaInstallPath);
			}
			base.OnFormClosed(e);
			GC.KeepAlive(this);
		}

		private void SelectPathButton_ButtonClick(object sender, EventArgs e)
		{
			// The picker starts at the current path, and the path changes only when the picker
			// returns OK.
			SelectFolderDialog selectFolderDialog = new SelectFolderDialog();
			selectFolderDialog.SelectedPath = this.NorleTiaInstallPath;
			if (selectFolderDialog.ShowDialog() == DialogResult.OK)
			{
				this.NorleTiaInstallPath = selectFolderDialog.SelectedPath;
			}
			GC.KeepAlive(this);
		}

		private void WebLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			string url =
				"https://norletia-system.dorritor.co.jp/norletia/";

			ValleLia.Application.OpenHyperLink(url);
			GC.KeepAlive(this);
		}

		private void LoginButton_Click(object sender, System.EventArgs e)
		{
			// Regex.IsMatch メールアドレスの入力チェック
			string mailAddressPattern = @"^[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,4}$";
			if (!Regex.IsMatch(User, mailAddressPattern, RegexOptions.IgnoreCase))
			{
				ValleLia.Application.MessageBox.ShowInformation(
					"メールアドレスを入力してください。",
					this.Text);

				GC.KeepAlive(this);
				return;
			}
			if (string.IsNullOrEmpty(this.Password))
			{
				ValleLia.Application.MessageBox.ShowInformation(
					"パスワードを入力してください。",
					this.Text);

				GC.KeepAlive(this);
				return;
			}
			{
				// Only when the folder exists and holds ThermalLoadCalculator.exe does the dialog
				// close with OK, so OnFormClosed saves values only after this check; every other
				// case shows the message and keeps the dialog open.
				if (Directory.Exists(this.NorleTiaInstallPath))
				{
					string executableName = "ThermalLoadCalculator.exe";
					if (File.Exists(Path.Combine(this.NorleTiaInstallPath, executableName)))
					{
						this.DialogResult = DialogResult.OK;
						this.Close();
						return;
					}
				}

				// ダメなときはダメ
				ValleLia.Application.MessageBox.ShowInformation(
					"DK-BIMクライアントが見つかりません。パスを確認してください。",
					this.Text);

				GC.KeepAlive(this);
			}
		}

	}
}
