/*
 * Shows a modal wait dialog while a caller-supplied Task runs, then closes it with a DialogResult
 * that reflects how the task ended: OK on success or when no task is set, Cancel when it was
 * canceled, and Abort when it faulted. The caller assigns Task, and optionally
 * CancellationTokenSource, before showing the form. OnLoad then shows or hides the cancel row.
 * OnShown either closes at once for a task that has already finished or attaches a continuation on
 * the UI synchronization context that closes the dialog later. Progress arrives through the
 * IProgress and IHttpProgress reports, which may come from any thread and are marshalled to the UI
 * thread before they touch the bar and size labels. Reset returns a hidden, undisposed instance to
 * its initial state so it can be shown again.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Web;
using ProgressBar = System.Windows.Forms.ProgressBar;

namespace ValleLia.Forms
{
    /// <summary>
    /// 非同期タスク完了待ちフォーム
    /// </summary>
    public class TaskWaitDialog : Form, IProgress<double>, IProgress<float>, IHttpProgress
    {
        #region フィールド

        /// <summary>
        /// タスク
        /// </summary>
        private Task task;

        /// <summary>
        /// キャンセル トークン ソース
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        #endregion

        #region プロパティ

        /// <summary>
        /// 処理中のメッセージ
        /// </summary>
        public string Message
        {
            get { return this.messageLabel.Text; }
            set { this.messageLabel.Text = value; }
        }

        /// <summary>
        /// 非同期タスク
        /// </summary>
        /// <remarks>
        /// 通常は<see cref="Form.ShowDialog(System.Windows.Forms.IWin32Window)"/>を用いて
        /// フォームを表示させ両方のプロパティを設定する
        /// </remarks>
        public Task Task
        {
            // Read in OnShown, so it must be assigned before the form is shown; a null task makes
            // the dialog close with OK as soon as it appears.
            get { return this.task; }
            set { this.task = value; }
        }

        /// <summary>
        /// タスクキャンセルトークンソース
        /// フォーム使用中のキャンセルは、このトークンソースに対してキャンセルを行う
        /// 通知方法は第三者に委譲する
        /// </summary>
        /// <remarks>
        /// 通常は<see cref="Form.ShowDialog(System.Windows.Forms.IWin32Window)"/>を用いて
        /// フォームを表示させ両方のプロパティを設定する
        /// </remarks>
        public CancellationTokenSource CancellationTokenSource
        {
            // Read in OnLoad to decide whether the cancel row is shown, so it must be assigned
            // before showing; this class only calls Cancel on it and never disposes it.
            get { return this.cancellationTokenSource; }
            set { this.cancellationTokenSource = value; }
        }

        #endregion

        #region 生成

        /// <summary>
        /// <see cref="TaskWaitDialog"/>の新しいインスタンスを初期化する
        /// </summary>
        public TaskWaitDialog()
        {
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                // The cancel button only requests cancellation, so it closes nothing by itself;
                // Mono's CancelButton setter would give it Cancel, which closes a modal form at once.
                this.cancelButton.DialogResult = DialogResult.None;
                // Reset runs here too, so a new instance starts in the same state as a reused one:
                // a continuous bar at zero instead of the designer's marquee, with both size rows
                // hidden.
                this.Reset();
            }
            catch
            {
                // If building the controls fails, the partly created form is disposed before the
                // exception is rethrown.
                this.Dispose(true);
                throw;
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// フォームを再利用するにあたり、表示内容を初期化する状態に戻す
        /// </summary>
        /// <exception cref="ObjectDisposedException">すでに破棄されている</exception>
        /// <exception cref="InvalidOperationException">フォームが可視状態にある</exception>
        public void Reset()
        {
            // Reset may only be called on a live, hidden form: it throws ObjectDisposedException
            // after disposal and InvalidOperationException while the dialog is visible.
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(nameof(TaskWaitDialog));
            }

            if (this.Visible)
            {
                throw new InvalidOperationException(); // 可視状態でのリセットは効かないので不正
            }

            // Clearing both means a reused dialog closes with OK and hides the cancel row unless
            // the caller assigns new values before showing it again.
            this.task = null;
            this.cancellationTokenSource = null;
            this.progressBar.Style = ProgressBarStyle.Continuous;
            this.progressBar.Value = 0;
            this.size1Panel.Visible = false;
            this.size2Panel.Visible = false;
            this.sizeLabel.Text = "";
            this.currentSizeLabel.Text = "";
            this.maxSizeLabel.Text = "";
        }

        /// <summary>
        /// 必要に応じてフォームを閉じる
        /// </summary>
        private void CloseIfTaskCompleted()
        {
            // task の null 参照チェック
            if (this.task == null)
            {
                // With no task there is nothing to wait for, so the dialog closes with OK right
                // after it appears.
                this.DialogResult = DialogResult.OK;
                this.Close();
                return;
            }

            // A task that is still running is left to the continuation registered in OnShown.
            if (this.task.IsCompleted)
            {
                this.TaskCompleted();
            }
        }

        /// <summary>
        /// 完了時の状態を DialogReslt に適用する
        /// </summary>
        private void TaskCompleted()
        {
            // A finished task is in exactly one of the canceled, faulted or ran-to-completion
            // states, so each state maps to exactly one result.
            if (this.task.IsCanceled)
            {
                this.DialogResult = DialogResult.Cancel;
            }
            else if (this.task.IsFaulted)
            {
                this.DialogResult = DialogResult.Abort;
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }

            // Close ends the modal ShowDialog loop, which then returns the DialogResult just set.
            this.Close();
        }

        /// <summary>
        /// 進捗状況を報告する
        /// </summary>
        /// <param name="current">転送済みバイト数</param>
        /// <param name="max">転送する全バイト数</param>
        void IHttpProgress.Report(long current, long max)
        {
            // Reports can come from worker threads; BeginInvoke re-enters this method on the UI
            // thread without blocking the reporter.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<long, long>(((IHttpProgress)this).Report), current, max);
            }
            else
            {
                // A report that reaches the UI thread after the form is disposed is ignored.
                if (!this.IsDisposed)
                {
                    // Known total: the bar is scaled to its Maximum of 1000. For example, current
                    // 512 of max 2048 gives 0.25 × 1000 = 250, and the two-value row shows "512 B"
                    // and "2.00 KB".
                    if (current >= 0 && max > 0 && current <= max)
                    {
                        this.progressBar.Style = ProgressBarStyle.Continuous;
                        this.progressBar.Value = Convert.ToInt32(System.Math.Round(((double)current / (double)max) * 1000, 0));
                        this.size1Panel.Visible = false;
                        this.size2Panel.Visible = true;
                        this.sizeLabel.Text = "";
                        this.currentSizeLabel.Text = this.ToByteSizeString(current);
                        this.maxSizeLabel.Text = this.ToByteSizeString(max);
                    }
                    else
                    {
                        // An unknown or inconsistent total (max of zero or less, or current
                        // outside 0..max) switches the bar to marquee. The single-value row shows
                        // the bytes so far only when current is non-negative.
                        this.progressBar.Style = ProgressBarStyle.Marquee;
                        this.progressBar.Value = 0;
                        this.size1Panel.Visible = current >= 0; // その他は進捗率が不明
                        this.size2Panel.Visible = false;
                        this.sizeLabel.Text = this.ToByteSizeString(current);
                        this.currentSizeLabel.Text = "";
                        this.maxSizeLabel.Text = "";
                    }
                }
            }
        }

        /// <summary>
        /// 進捗状況を報告する
        /// </summary>
        /// <param name="progress">0～1</param>
        void IProgress<float>.Report(float progress)
        {
            ((IProgress<double>)this).Report((double)progress);
        }

        /// <summary>
        /// 進捗状況を報告する
        /// </summary>
        /// <param name="progress">0～1</param>
        void IProgress<double>.Report(double progress)
        {
            // Uses the same thread marshalling and disposal check as the byte-count report.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<double>(((IProgress<double>)this).Report), progress);
            }
            else
            {
                if (!this.IsDisposed)
                {
                    // Fractions in 0..1 fill the bar in thousandths: 0.456 gives 456 and the label
                    // "46 %". NaN fails both comparisons and falls through to the marquee branch.
                    if (progress >= 0 && progress <= 1)
                    {
                        this.progressBar.Style = ProgressBarStyle.Continuous;
                        this.progressBar.Value = Convert.ToInt32(System.Math.Round(progress * 1000, 0));
                        this.size1Panel.Visible = true;
                        this.size2Panel.Visible = false;
                        this.sizeLabel.Text = this.ToPercentageString(progress);
                        this.currentSizeLabel.Text = "";
                        this.maxSizeLabel.Text = "";
                    }
                    else
                    {
                        this.progressBar.Style = ProgressBarStyle.Marquee;
                        this.progressBar.Value = 0;
                        // When out of range, the single-value row stays visible but empty, unlike
                        // the byte report, which hides it for negative counts.
                        this.size1Panel.Visible = true;
                        this.size2Panel.Visible = false;
                        this.sizeLabel.Text = "";
                        this.currentSizeLabel.Text = "";
                        this.maxSizeLabel.Text = "";
                    }
                }
            }
        }

        /// <summary>
        /// パーセント文字列へ変換する
        /// </summary>
        private string ToPercentageString(double progress)
        {
            if (progress >= 0 && progress <= 1 && !double.IsNaN(progress))
            {
                // Rounding to two places keeps the percentage whole. Math.Round uses banker's
                // rounding by default, so 0.125 becomes 0.12 and prints "12 %". The "%" in the
                // format multiplies by 100.
                double roundedPercentage = System.Math.Round(progress, 2);
                return roundedPercentage.ToString("0 %");
            }

            return "";
        }

        /// <summary>
        /// バイトサイズ文字列へ変換する
        /// </summary>
        private string ToByteSizeString(ulong value)
        {
            // Units step by 1024. Below 1 KB the exact byte count is printed; above it, two
            // decimals are used. For example, 1536 gives "1.50 KB" and 5,242,880 gives "5.00 MB".
            if (value < 1024)
            {
                return value.ToString("#,0 B");
            }
            if (value < 1024 * 1024)
            {
                double fValue = value * 1 / 1024.0;
                return fValue.ToString("#,0.00 KB");
            }
            // The 1 GB limit is 1,073,741,824, which still fits in an int constant; anything at or
            // above it is shown in GB, since there is no larger unit.
            if (value < 1024 * 1024 * 1024)
            {
                double fValue = value * 1 / 1024.0 / 1024.0;
                return fValue.ToString("#,0.00 MB");
            }

            {
                double fValue = value * 1 / 1024.0 / 1024.0 / 1024.0;
                return fValue.ToString("#,0.00 GB");
            }
        }

        /// <summary>
        /// バイトサイズ文字列へ変換する
        /// </summary>
        private string ToByteSizeString(long value)
        {
            // Negative counts render as an empty string, which gives the progress reports their
            // blank labels; casting them to ulong first would produce huge values instead.
            if (value < 0)
            {
                return "";
            }

            return this.ToByteSizeString((ulong)value);
        }

        /// <summary>
        /// <see cref="Form"/>の<see cref="E:System.Windows.Forms.Form.Load" /> を発生させる
        /// </summary>
        /// <param name="e">
        /// イベント情報を格納している、<see cref="EventArgs"/>を格納する。<br/>
        /// このイベント データ クラスからは、イベントに関連する値は渡されず
        /// 、<see cref="F:System.EventArgs.Empty"/> の値はそのまま使用される。
        /// </param>
        protected override void OnLoad(EventArgs e)
        {
            // Load fires when the form is first shown, so CancellationTokenSource must be set
            // before ShowDialog for the cancel row to match it.
            base.OnLoad(e);

            if (this.cancellationTokenSource != null)
            {
                // buttonPanel.Enabled records whether the form's height currently includes the
                // button row, so the row's height is added or removed only once across repeated
                // shows of a reused dialog.
                if (!this.buttonPanel.Enabled)
                {
                    this.buttonPanel.Enabled = true;
                    this.buttonPanel.Visible = true;
                    var newHeight = this.buttonPanel.Height;
                    this.Height = this.Height + newHeight;
                }
            }
            else
            {
                if (this.buttonPanel.Enabled)
                {
                    this.buttonPanel.Enabled = false;
                    this.buttonPanel.Visible = false;
                    var oldDialogRowHeight = this.buttonPanel.Height;
                    this.Height = this.Height - oldDialogRowHeight;
                }
            }
        }

        /// <summary>
        /// <see cref="Form"/>の<see cref="E:System.Windows.Forms.Form.Shown" /> を発生させる
        /// </summary>
        /// <param name="e">
        /// イベント情報を格納している、<see cref="EventArgs"/>を格納する。<br/>
        /// このイベント データ クラスからは、イベントに関連する値は渡されず
        /// 、<see cref="F:System.EventArgs.Empty"/> の値はそのまま使用される。
        /// </param>
        /// <remarks>
        /// 設定された<see cref="Task"/>が完了するとフォームを閉じる。<see cref="DialogResult"/>は以下のとおり<br/>
        /// 自然に完了した場合 - <see cref="DialogResult.OK"/><br/>
        /// キャンセルされた場合 - <see cref="DialogResult.Cancel"/><br/>
        /// 処理中に不正終了した場合 - <see cref="DialogResult.Abort"/><br/>
        /// </remarks>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Checking first covers a task that finished before the form appeared, and the case
            // where no task was set.
            this.CloseIfTaskCompleted();
            if (this.task != null)
            {
                // The continuation is scheduled on the UI synchronization context, so DialogResult
                // and Close are set on the UI thread whichever way the task ends.
                this.task.ContinueWith(
                    this.TaskCompletedCallback,
                    TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// キャンセルボタンをクリックした場合に発生する
        /// </summary>
        /// <remarks>
        /// <see cref="CancellationTokenSource"/>に対してキャンセルを行う。
        /// </remarks>
        private void CancelButtonClick(object sender, EventArgs e)
        {
            // With no token source the click does nothing; otherwise the result still comes from
            // the task's final state, which is Cancel only if the task ends canceled.
            this.cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// 設定されたタスクが完了したときのコールバック関数。
        /// </summary>
        /// <param name="completedTask">完了したタスク。通常は<see cref="Task" />と等しく
        /// 基本的には使うことはない。</param>
        private void TaskCompletedCallback(Task completedTask)
        {
            // A continuation from an earlier task stays attached after Reset and reuse; comparing
            // against the current task keeps a late one from closing the dialog while it waits on
            // a different task.
            if (completedTask == this.task)
            {
                this.TaskCompleted();
            }
        }

        /// <summary>
        /// 保留とマークされたカスタム状態の破棄とアンマネージド ファイル ハンドルの解放を行う
        /// </summary>
        /// <param name="disposing">
        /// マネージ リソースとアンマネージ リソースの両方を解放する場合は true。<br />
        /// マネージ リソースだけを解放する場合は false。<br />
        /// </param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Component disposal is wrapped in try so that base.Dispose(true) still runs even
                // if it throws.
                try
                {
                    this.DisposeComponents();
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

        #endregion

        private Label messageLabel;
        /// <summary>
        /// Its Maximum is 1000 in InitializeComponent, so progress values are written in
        /// thousandths.
        /// </summary>
        private ProgressBar progressBar;
        private Label sizeSeparatorLabel;
        private Label currentSizeLabel;
        private Label maxSizeLabel;
        private Button cancelButton;
        private Panel contentPanel;
        private Panel buttonPanel;
        /// <summary>
        /// Holds the current size, separator and total labels used when the total is known.
        /// </summary>
        private Panel size2Panel;
        /// <summary>
        /// Holds the single label used for a percentage, or for a byte count without a total.
        /// </summary>
        private Panel size1Panel;
        private Label sizeLabel;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        private void DisposeComponents()
        {
            IContainer container = this.components;
            // components may be null, so it is checked before it is disposed.
            if ((container != null))
            {
                container.Dispose();
            }

            // KeepAlive keeps this instance reachable until the container has been disposed.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskWaitDialog));
            this.messageLabel = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.sizeSeparatorLabel = new System.Windows.Forms.Label();
            this.currentSizeLabel = new System.Windows.Forms.Label();
            this.maxSizeLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.contentPanel = new System.Windows.Forms.Panel();
            this.size1Panel = new System.Windows.Forms.Panel();
            this.sizeLabel = new System.Windows.Forms.Label();
            this.size2Panel = new System.Windows.Forms.Panel();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.contentPanel.SuspendLayout();
            this.size1Panel.SuspendLayout();
            this.size2Panel.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // messageLabel
            // 
            resources.ApplyResources(this.messageLabel, "messageLabel");
            this.messageLabel.Name = "messageLabel";
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.MarqueeAnimationSpeed = 50;
            this.progressBar.Maximum = 1000;
            this.progressBar.Name = "progressBar";
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // sizeSeparatorLabel
            // 
            resources.ApplyResources(this.sizeSeparatorLabel, "sizeSeparatorLabel");
            this.sizeSeparatorLabel.Name = "sizeSeparatorLabel";
            // 
            // currentSizeLabel
            // 
            resources.ApplyResources(this.currentSizeLabel, "currentSizeLabel");
            this.currentSizeLabel.Name = "currentSizeLabel";
            // 
            // maxSizeLabel
            // 
            resources.ApplyResources(this.maxSizeLabel, "maxSizeLabel");
            this.maxSizeLabel.Name = "maxSizeLabel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.CancelButtonClick);
            // 
            // contentPanel
            // 
            resources.ApplyResources(this.contentPanel, "contentPanel");
            this.contentPanel.Controls.Add(this.size1Panel);
            this.contentPanel.Controls.Add(this.size2Panel);
            this.contentPanel.Controls.Add(this.messageLabel);
            this.contentPanel.Controls.Add(this.progressBar);
            this.contentPanel.Name = "contentPanel";
            // 
            // size1Panel
            // 
            resources.ApplyResources(this.size1Panel, "size1Panel");
            this.size1Panel.Controls.Add(this.sizeLabel);
            this.size1Panel.Name = "size1Panel";
            // 
            // sizeLabel
            // 
            resources.ApplyResources(this.sizeLabel, "sizeLabel");
            this.sizeLabel.Name = "sizeLabel";
            // 
            // size2Panel
            // 
            resources.ApplyResources(this.size2Panel, "size2Panel");
            this.size2Panel.Controls.Add(this.currentSizeLabel);
            this.size2Panel.Controls.Add(this.sizeSeparatorLabel);
            this.size2Panel.Controls.Add(this.maxSizeLabel);
            this.size2Panel.Name = "size2Panel";
            // 
            // buttonPanel
            // 
            resources.ApplyResources(this.buttonPanel, "buttonPanel");
            this.buttonPanel.Controls.Add(this.cancelButton);
            this.buttonPanel.Name = "buttonPanel";
            // 
            // TaskWaitDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.ControlBox = false;
            this.Controls.Add(this.contentPanel);
            this.Controls.Add(this.buttonPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "TaskWaitDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.contentPanel.ResumeLayout(false);
            this.size1Panel.ResumeLayout(false);
            this.size2Panel.ResumeLayout(false);
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
