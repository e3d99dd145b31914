/*
 * Shows a login dialog for an OAuth2 client and runs its browser-based authorization. The static
 * ShowDialogIfNeedLogin first checks the stored token. Only if that check fails does it build the
 * dialog, pause a running progress bar, show the dialog modally and optionally save the token on
 * OK. Inside the dialog, StartAuthorize runs the client's AuthorizeAsync, and continuations on the
 * UI thread close the dialog or show an error; AbortAuthorize cancels and waits for a running
 * attempt. A static counter and set, both guarded by a lock on that set, let callers suppress
 * repeated prompts for services the user canceled between BeginSkipLoginIfCanceled and
 * EndSkipLoginIfCanceled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Web;
using ValleLia.Web.OAuth;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Forms
{
	public class OAuth2Dialog : Form
	{
		private FlatButton authorizeButton;
		private Button cancelButton;
		private HelpIcon helpIconOAuth2Login;
		private Label descriptionLabel;
		private CheckBox ignoreNextTimeCheckBox;
		private Container components;
		/// <summary>
		/// Nesting depth of Begin/EndSkipLoginIfCanceled calls; while it is 1 or more, canceled
		/// services are remembered in loginCanceledServices. Both fields are only touched under a
		/// lock on that set.
		/// </summary>
		private static int skipLoginIfCanceled;
		private static HashSet<string> loginCanceledServices;
		private Icon icon;
		/// <summary>
		/// Canceled on dispose; each attempt's token source is linked to it, so disposing the form
		/// also cancels a running authorization and its continuations.
		/// </summary>
		private CancellationTokenSource disposeCancellationTokenSource;
		private CancellationTokenSource cancellationTokenSource;
		private Task authorizeTask;
		private IOAuth2Client oauth2Client;
		private bool autoLaunch;

		static OAuth2Dialog()
		{
			OAuth2Dialog.loginCanceledServices = new HashSet<string>();
		}

		public OAuth2Dialog()
		{
			bool constructed = false;
			try
			{
				this.InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				base.FormBorderStyle = FormBorderStyle.FixedDialog;
				this.disposeCancellationTokenSource = new CancellationTokenSource();
				this.AutoLaunch = false;
				constructed = true;
			}
			finally
			{
				// If any setup step throws, the partly built form is disposed before the exception
				// propagates.
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		private void DisposeManagedResources()
		{
			this.disposeCancellationTokenSource.Cancel();
			IContainer container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
			Icon icon = this.icon;
			if (icon != null)
			{
				icon.Dispose();
			}
			GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OAuth2Dialog));
			this.authorizeButton = new ValleLia.Forms.Controls.FlatButton();
			this.cancelButton = new System.Windows.Forms.Button();
			this.helpIconOAuth2Login = new ValleLia.Forms.Controls.HelpIcon();
			this.descriptionLabel = new System.Windows.Forms.Label();
			this.ignoreNextTimeCheckBox = new System.Windows.Forms.CheckBox();
			base.SuspendLayout();
			resources.ApplyResources(this.authorizeButton, "authorizeButton");
			this.authorizeButton.FlatStyle = false;
			this.authorizeButton.ImageOffset = 6;
			this.authorizeButton.Name = "authorizeButton";
			this.authorizeButton.ShowImage = true;
			this.authorizeButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.authorizeButton.ButtonClick += new System.EventHandler(this.AuthorizeButtonClick);
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.CancelButtonClick);
			resources.ApplyResources(this.helpIconOAuth2Login, "helpIconOAuth2Login");
			this.helpIconOAuth2Login.Name = "helpIconOAuth2Login";
			this.helpIconOAuth2Login.PageName = "OAuth2Login";
			resources.ApplyResources(this.descriptionLabel, "descriptionLabel");
			this.descriptionLabel.Name = "descriptionLabel";
			resources.ApplyResources(this.ignoreNextTimeCheckBox, "ignoreNextTimeCheckBox");
			this.ignoreNextTimeCheckBox.Name = "ignoreNextTimeCheckBox";
			this.ignoreNextTimeCheckBox.UseVisualStyleBackColor = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.helpIconOAuth2Login);
			this.Controls.Add(this.ignoreNextTimeCheckBox);
			this.Controls.Add(this.descriptionLabel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.authorizeButton);
			base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "OAuth2Dialog";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.ResumeLayout(false);
		}

		public IOAuth2Client OAuth2Client
		{
			get => this.oauth2Client;
			set => this.oauth2Client = value;
		}

		public bool AutoLaunch
		{
			get => this.autoLaunch;
			set => this.autoLaunch = value;
		}

		public static DialogResult ShowDialogIfNeedLogin(IOAuth2Client oauth2Client, [MarshalAs(UnmanagedType.U1)] bool autoLaunch, [MarshalAs(UnmanagedType.U1)] bool saveToken, ref bool authorize)
		{
			DialogResult dialogResult;
			try
			{
				CancellationToken none = CancellationToken.None;
				// Blocks on the token check; any exception from it, including one wrapped by
				// Result, shows an error and returns Abort without showing the dialog.
				if (oauth2Client.ValidateTokenAsync(none).Result)
				{
					return DialogResult.OK;
				}
			}
			catch (Exception ex)
			{
				Application.MessageBox.ShowError(ExceptionExtension.ToDisplayMessage(ex));
				Application.Message.Error(ex.ToString());
				return DialogResult.Abort;
			}
			// The lock is held for the whole modal dialog, so other threads calling this method or
			// the Begin/End methods wait until it closes.
			Monitor.Enter(loginCanceledServices);
			try
			{
				// Example: after one BeginSkipLoginIfCanceled call the counter is 1, so a service
				// canceled once gets Cancel without a new prompt until the matching End call.
				if (OAuth2Dialog.skipLoginIfCanceled >= 1 && OAuth2Dialog.loginCanceledServices.Contains(oauth2Client.ServiceKey))
				{
					return DialogResult.Cancel;
				}
				OAuth2Dialog oAuth2Dialog = new OAuth2Dialog();
				oAuth2Dialog.OAuth2Client = oauth2Client;
				oAuth2Dialog.AutoLaunch = autoLaunch;
				// The progress bar is only stopped, and later restarted, if it was running; a bar
				// that was already stopped is left as is.
				bool stoppedProgress = Application.ProgressBar.Enabled && !Application.ProgressBar.Stop;
				if (stoppedProgress)
				{
					Application.ProgressBar.Stop = true;
				}
				dialogResult = Application.ModalDialog.Show(oAuth2Dialog);
				if (stoppedProgress)
				{
					Application.ProgressBar.Stop = false;
				}
				if (dialogResult == DialogResult.OK)
				{
					// authorize is only ever set to true here; other results leave the caller's
					// value unchanged.
					authorize = true;
					if (saveToken)
					{
						oauth2Client.SaveToken(Application.Parameters);
					}
				}
				else if (dialogResult == DialogResult.Cancel && OAuth2Dialog.skipLoginIfCanceled >= 1)
				{
					OAuth2Dialog.loginCanceledServices.Add(oauth2Client.ServiceKey);
				}
				return dialogResult;
			}
			finally
			{
				Monitor.Exit(loginCanceledServices);
			}
		}

		public static DialogResult ShowDialogIfNeedLogin(IOAuth2Client oauth2Client, [MarshalAs(UnmanagedType.U1)] bool autoLaunch, [MarshalAs(UnmanagedType.U1)] bool saveToken)
		{
			bool authorize = false;
			return OAuth2Dialog.ShowDialogIfNeedLogin(oauth2Client, autoLaunch, saveToken, ref authorize);
		}

		public static void BeginSkipLoginIfCanceled()
		{
			Monitor.Enter(OAuth2Dialog.loginCanceledServices);
			try
			{
				int skipLoginIfCanceled = OAuth2Dialog.skipLoginIfCanceled;
				OAuth2Dialog.skipLoginIfCanceled = skipLoginIfCanceled + 1;
			}
			finally
			{
				Monitor.Exit(OAuth2Dialog.loginCanceledServices);
			}
		}

		public static void EndSkipLoginIfCanceled()
		{
			Monitor.Enter(OAuth2Dialog.loginCanceledServices);
			try
			{
				int skipLoginIfCanceled = OAuth2Dialog.skipLoginIfCanceled;
				// When the outermost End call brings the counter back to 0, the remembered
				// cancellations are forgotten.
				OAuth2Dialog.skipLoginIfCanceled = skipLoginIfCanceled - 1;
				if (OAuth2Dialog.skipLoginIfCanceled == 0)
				{
					OAuth2Dialog.loginCanceledServices.Clear();
				}
			}
			finally
			{
				Monitor.Exit(OAuth2Dialog.loginCanceledServices);
			}
		}

		private void StartAuthorize()
		{
			// Starts a new attempt only if no attempt exists or the previous one ended canceled or
			// faulted; if the previous one succeeded, nothing happens.
			if (this.AbortAuthorize())
			{
				this.cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(new CancellationToken[] { this.disposeCancellationTokenSource.Token });
				this.authorizeTask = this.OAuth2Client.AuthorizeAsync(this.cancellationTokenSource.Token);
				// Continuations run on the caller's synchronization context, so this must be
				// called on the UI thread; they carry the attempt's token and are dropped when it
				// is canceled.
				this.authorizeTask.ContinueWith(this.OnTaskCompleted, this.cancellationTokenSource.Token, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
				this.authorizeTask.ContinueWith(this.OnTaskFailed, this.cancellationTokenSource.Token, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());
				this.SetDialogControl(true);
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool AbortAuthorize()
		{
			Task task = this.authorizeTask;
			if (task == null)
			{
				return true;
			}
			CancellationTokenSource cancellationTokenSource = this.cancellationTokenSource;
			task = this.authorizeTask;
			// Fields are cleared before waiting so that late continuations of the old task fail
			// the task == authorizeTask check and do nothing.
			this.cancellationTokenSource = null;
			this.authorizeTask = null;
			try
			{
				cancellationTokenSource.Cancel();
				// Wait throws when the task ends canceled or faulted; that case is expected and
				// only logged at debug level.
				task.Wait();
			}
			catch (Exception exception)
			{
				Application.Message.Debug("OAuth2", exception.ToString());
			}
			// Returns true when the attempt did not succeed, so callers treat false as meaning
			// authorization already finished and report OK.
			byte notCompleted = ((task.IsCanceled || task.IsFaulted) ? ((byte)1) : ((byte)0));
			GC.KeepAlive(this);
			return notCompleted != 0;
		}

		private void OnTaskCompleted(Task task)
		{
			// Ignores results from a replaced or aborted task and from a hidden dialog.
			if (base.Visible && task == this.authorizeTask)
			{
				if (base.Modal)
				{
					base.DialogResult = DialogResult.OK;
				}
				else
				{
					base.Close();
				}
			}
		}

		private void OnTaskFailed(Task task)
		{
			if (base.Visible && task == this.authorizeTask)
			{
				// A canceled attempt ends quietly and leaves the dialog as it is.
				if (this.cancellationTokenSource.IsCancellationRequested)
				{
					GC.KeepAlive(this);
					return;
				}
				else
				{
					OAuth2Exception ex;
					// A single AccessDenied error means the login was refused, which ends the
					// dialog as Cancel instead of showing an error.
					if (task.Exception.InnerExceptions.Count == 1 && (ex = task.Exception.InnerException as OAuth2Exception) != null && ex.Error == OAuth2Error.AccessDenied)
					{
						if (base.Modal)
						{
							base.DialogResult = DialogResult.Cancel;
							return;
						}
						else
						{
							base.Close();
							return;
						}
					}
					string text = "\r\n";
					Application.MessageBox.ShowError(string.Format("{0}へのログイン中にエラーが発生しました。", OAuth2Client.ServiceName) + text + ExceptionExtension.ToDisplayMessage(task.Exception));
					Application.Message.Error(task.Exception.ToString());
					// Other failures show the error and bring back the authorize button so the
					// user can retry.
					this.SetDialogControl(false);
				}
			}
		}

		private void SetDialogControl([MarshalAs(UnmanagedType.U1)] bool isAuthorizing)
		{
			if (isAuthorizing)
			{
				this.descriptionLabel.Text = string.Format("「{0}」にログイン中です。\nブラウザでログインしてください。\nブラウザでログインすると本ダイアログは自動で閉じられます。", this.OAuth2Client.ServiceName);
			}
			else
			{
				this.descriptionLabel.Text = string.Format("「{0}」にログインします。\n自動でブラウザが開きます。\nブラウザでログイン後、レブロに戻ってください。\nログインを中止する場合はブラウザを閉じ、キャンセルボタンを押してください。", this.OAuth2Client.ServiceName);
			}
			// The authorize button is hidden while an attempt runs, so it cannot start a second
			// one.
			byte showButton = (isAuthorizing ? ((byte)0) : ((byte)1));
			this.authorizeButton.Visible = showButton != 0;
			GC.KeepAlive(this);
		}

		protected override void OnLoad(EventArgs e)
		{
			this.SetDialogControl(false);
			if (!string.IsNullOrEmpty(this.OAuth2Client.ServiceKey))
			{
				// The service key also serves as the image key for both the window icon and the
				// button image.
				Bitmap bitmap = Application.SmallImages[this.OAuth2Client.ServiceKey] as Bitmap;
				if (bitmap != null)
				{
					Icon icon = Icon.FromHandle(bitmap.GetHicon());
					this.icon = icon;
					base.Icon = icon;
					base.ShowIcon = true;
				}
				this.authorizeButton.ButtonImageKey = this.OAuth2Client.ServiceKey;
				byte hasImage = (string.IsNullOrEmpty(this.OAuth2Client.ServiceKey) ? ((byte)0) : ((byte)1));
				this.authorizeButton.ShowImage = hasImage != 0;
			}
			// AutoLaunch hides the remember checkbox and always starts at once; otherwise
			// authorization starts at once only if the stored checkbox value is true.
			if (this.AutoLaunch)
			{
				this.ignoreNextTimeCheckBox.Visible = false;
				this.StartAuthorize();
				return;
			}
			string text = "OAuth2Dialog.IgnoreNextTime.Checked";
			this.ignoreNextTimeCheckBox.Checked = Application.Parameters.GetBoolean(text, false);
			if (!this.ignoreNextTimeCheckBox.Checked)
			{
				return;
			}
			this.StartAuthorize();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (e.Cancel)
			{
				GC.KeepAlive(this);
				return;
			}
			// Only closing started by the user gets the extra handling below.
			if (e.CloseReason != CloseReason.UserClosing)
			{
				GC.KeepAlive(this);
				return;
			}
			// Applies to a modeless dialog or a modal one closing with Cancel; modal dialogs
			// closing with any other result are left alone.
			if (!base.Modal || base.DialogResult == DialogResult.Cancel)
			{
				if (this.AbortAuthorize())
				{
					if (base.Modal)
					{
						base.DialogResult = DialogResult.Cancel;
					}
				}
				else if (base.Modal)
				{
					// If the attempt had already succeeded, the result becomes OK so the login is
					// not lost.
					base.DialogResult = DialogResult.OK;
				}
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			this.cancellationTokenSource = null;
			this.authorizeTask = null;
			// The checkbox state is stored only when it was visible, that is, when AutoLaunch was
			// off.
			if (!this.AutoLaunch)
			{
				string text = "OAuth2Dialog.IgnoreNextTime.Checked";
				Application.Parameters.set_Boolean(text, this.ignoreNextTimeCheckBox.Checked);
			}
			GC.KeepAlive(this);
		}

		protected void AuthorizeButtonClick(object sender, EventArgs e)
		{
			this.StartAuthorize();
		}

		protected void CancelButtonClick(object sender, EventArgs e)
		{
			if (this.AbortAuthorize())
			{
				if (base.Modal)
				{
					base.DialogResult = DialogResult.Cancel;
				}
			}
			else if (base.Modal)
			{
				base.DialogResult = DialogResult.OK;
			}
			// A modeless dialog is not ended by setting DialogResult, so it is closed directly.
			if (!base.Modal)
			{
				base.Close();
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					// Base disposal still runs through finally even if this cleanup throws.
					this.DisposeManagedResources();
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}
	}
}
