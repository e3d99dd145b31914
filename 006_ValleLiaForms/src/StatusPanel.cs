/*
 * A bottom-docked status bar that shows prompt messages, cursor coordinates, paper/model and zoom
 * state, check-mode and display toggles, and a progress indicator that replaces the message area
 * while work runs. Messages follow two paths: ShowMessage pins a text so that SetMessage is
 * ignored until HideMessage clears the pin. Progress starts with a StartProgress overload, which
 * sets the value and bar ranges and may open a ProgressDialog. SetProgressValue or its parallel
 * variant then maps each value onto the bar, repaints and pumps events on a timer, and reports
 * cancellation. EndProgress restores the message label and invalidates any controls registered
 * meanwhile.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Cursors = System.Windows.Forms.Cursors;
using Point = System.Drawing.Point;
using SystemColors = System.Drawing.SystemColors;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

namespace ValleLia.Forms
{
	/// <summary>
	/// Acts as the application's IStatusBar; most public methods end with GC.KeepAlive(this), which
	/// keeps the instance reachable until the method's work on its child controls is done.
	/// </summary>
	public class StatusPanel : UserControl, IStatusBar
	{
		private System.Windows.Forms.Label border;
        private ScrollLabel messageLabel;
		private CommandButton paperButton;
		private CommandButton modelButton;
		private CommandButton fitButton;
		private ValleLia.Forms.Controls.CommandListButton zoomListButton;
		private CommandSplitButton drawWidthButton;
		private ValleLia.Forms.Controls.Label xLabel;
		private ValleLia.Forms.Controls.Label yLabel;
		private ValleLia.Forms.Controls.Label zLabel;
		private FlowLayoutPanel progressPanel;
		private System.Windows.Forms.Label progressLabel;
		private ValleLia.Forms.Controls.CaretLabel reviseFixLengthLabel;
		private ValleLia.Forms.Controls.CommandButton questionDisplayButton;
		private ValleLia.Forms.Controls.CommandButton crossMarkDisplayButton;
		private ValleLia.Forms.Controls.CommandButton showClipHideEntityButton;
		private System.Windows.Forms.Label progressBar;
		private SplitFlatButton checkModeButton;
		private CommandButton measureRubberButton;
		private CommandButton basepointDisplayButton;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private Container components;
		/// <summary>
		/// Set by EscapeKeyDown whether or not progress is running, and stays true until
		/// ClearEscapeKeyDown.
		/// </summary>
		private bool escapeKeyDown;
		/// <summary>
		/// Escape sets cancelProgress only while this is true; it comes from the enableCancel
		/// argument of the full StartProgress.
		/// </summary>
		private bool enableCancelProgress;
		/// <summary>
		/// Cleared only by the full StartProgress; once set it stays true and is returned by every
		/// later SetProgressValue call.
		/// </summary>
		private bool cancelProgress;
		/// <summary>
		/// Only stored and returned through the StopProgress property; nothing else in this class
		/// reads it.
		/// </summary>
		private bool stopProgress;
		/// <summary>
		/// Controls collected during a progress run; EndProgress invalidates each one once and then
		/// empties the list.
		/// </summary>
		private List<Control> invalidateControls;
		/// <summary>
		/// Bar range passed to the painter; the shorter overloads default it to 0..100.
		/// </summary>
		private int progressStartPosition;
		private int progressEndPosition;
		/// <summary>
		/// Current bar position, derived from progressCurrent and read by ProgressBar_Paint and the
		/// dialog.
		/// </summary>
		private int progressPosition;
		/// <summary>
		/// Caller-side value range; values are mapped linearly from minimum..maximum onto the
		/// start..end bar range.
		/// </summary>
		private int progressMinimum;
		private int progressMaximum;
		private int progressCurrent;
		private int progressStep;
		/// <summary>
		/// Last repaint time, used to throttle Refresh calls.
		/// </summary>
		private DateTime refreshTime;
		/// <summary>
		/// Last DoEvents time, used to throttle message pumping and dialog cancel polling.
		/// </summary>
		private DateTime eventTime;
		/// <summary>
		/// Non-null only between a StartProgress given a dialog title and the next EndProgress.
		/// </summary>
		private ProgressDialog dialog;
		/// <summary>
		/// A non-null value pins the message label so SetMessage leaves it alone.
		/// </summary>
		private String message;
		private bool disabledWaitCursor;

		public StatusPanel()
		{
			// Stays false if any setup step throws, so the finally block disposes the half-built
			// control instead of leaking its child handles.
			bool returned = false;
			try
			{
				this.InitializeComponent();
				this.Dock = DockStyle.Bottom;
				DpiHelper.SetupDefaultFont(this);
				this.invalidateControls = new List<Control>();
				// コンボボックスの設定
				int rightButtonWidth = 0;
				// The preset entries share one command and differ only by their argument string;
				// the two fit entries and the numeric entry each use a command of their own.
				String zoomCommand = "Child.Zoom";
				String zoomOutCommand = "Child.Zoom.OutFit";
				String zoomInCommand = "Child.Zoom.EntitiesFit";
				String zoomSetCommand = "Child.Zoom.Set";
				this.zoomListButton.Add(zoomInCommand, String.Empty, true, "フィット（要素範囲）", String.Empty);
				this.zoomListButton.Add(zoomOutCommand, String.Empty, true, "フィット（外）", String.Empty);
				this.zoomListButton.AddSeparator();
				this.zoomListButton.Add(zoomCommand, "500", true, "500%", "");
                this.zoomListButton.Add(zoomCommand, "200", true, "200%", "");
                this.zoomListButton.Add(zoomCommand, "150", true, "150%", "");
                this.zoomListButton.Add(zoomCommand, "100", true, "100%", "");
                this.zoomListButton.Add(zoomCommand, "75", true, "75%", "");
                this.zoomListButton.Add(zoomCommand, "50", true, "50%", "");
                this.zoomListButton.Add(zoomCommand, "25", true, "25%", "");
                this.zoomListButton.Add(zoomCommand, "10", true, "10%", "");
                this.zoomListButton.Add(zoomSetCommand, String.Empty, true, "数値指定", String.Empty);
				// ツールチップの表示
				ValleLia.Application.ToolTip.Set(this.reviseFixLengthLabel, "StatusPanel.ReviseFixLength");
				ValleLia.Application.ToolTip.Set(this.paperButton, "StatusPanel.Paper");
				ValleLia.Application.ToolTip.Set(this.modelButton, "StatusPanel.Model");
				ValleLia.Application.ToolTip.SetByCommand(this.fitButton, this.fitButton.Command);
				ValleLia.Application.ToolTip.Set(this.zoomListButton, "StatusPanel.Zoom");
				ValleLia.Application.ToolTip.SetByCommand(this.drawWidthButton, this.drawWidthButton.Command);
				ValleLia.Application.ToolTip.SetByCommand(this.basepointDisplayButton, this.basepointDisplayButton.Command);
				ValleLia.Application.ToolTip.SetByCommand(this.questionDisplayButton, this.questionDisplayButton.Command);
				ValleLia.Application.ToolTip.SetByCommand(this.crossMarkDisplayButton, this.crossMarkDisplayButton.Command);
				ValleLia.Application.ToolTip.SetByCommand(this.showClipHideEntityButton, this.showClipHideEntityButton.Command);
				ValleLia.Application.ToolTip.SetByCommand(this.measureRubberButton, this.measureRubberButton.Command);
				ValleLia.Application.ToolTip.Set(this.checkModeButton, "Doc.CheckMode");
				ValleLia.Application.ToolTip.Set(this.xLabel, "StatusPanel.X");
				ValleLia.Application.ToolTip.Set(this.yLabel, "StatusPanel.Y");
				ValleLia.Application.ToolTip.Set(this.zLabel, "StatusPanel.Z");
				// 隠しボタンの幅だけ他のコントロールの位置と幅を調整
				rightButtonWidth = this.basepointDisplayButton.Width + this.showClipHideEntityButton.Width;

				// Both right-hand buttons are hidden below, so the message area and progress panel
				// take over their combined width. For example, with two 24-pixel buttons they grow
				// by 48.
				this.messageLabel.Width += rightButtonWidth;
				this.progressPanel.Width += rightButtonWidth;

				// The controls right of the message area shift right by the full hidden width to
				// close the gap.
				this.reviseFixLengthLabel.Left += rightButtonWidth;
				
				this.paperButton.Left += rightButtonWidth;
				this.modelButton.Left += rightButtonWidth;
				this.fitButton.Left += rightButtonWidth;
				this.zoomListButton.Left += rightButtonWidth;
				this.drawWidthButton.Left += rightButtonWidth;

				int basepointWidth = this.basepointDisplayButton.Width;
				// The question and cross-mark buttons move only by showClipHideEntityButton's
				// width, because only that button's space lies to their left.
				rightButtonWidth -= basepointWidth;
				
				this.questionDisplayButton.Left += rightButtonWidth;
				this.crossMarkDisplayButton.Left += rightButtonWidth;

				// ボタンは現状のままで作成し、後から消す。隠しボタンの位置
				// の修正を行わなくても済むため。
				this.basepointDisplayButton.Visible = false;
				// Hiding happens after the width arithmetic so the designer widths of both buttons
				// are still counted.
				this.showClipHideEntityButton.Visible = false;
				GC.KeepAlive(this);
				returned = true;
			}
			finally
			{
				if (!returned)
				{
					// Runs only when construction failed partway.
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components holds designer-created components that are not child controls; child
			// controls are disposed by the base call.
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusPanel));
			this.border = new System.Windows.Forms.Label();
			this.messageLabel = new ValleLia.Forms.Controls.ScrollLabel();
			this.paperButton = new ValleLia.Forms.Controls.CommandButton();
			this.modelButton = new ValleLia.Forms.Controls.CommandButton();
			this.fitButton = new ValleLia.Forms.Controls.CommandButton();
			this.zoomListButton = new ValleLia.Forms.Controls.CommandListButton();
			this.drawWidthButton = new ValleLia.Forms.Controls.CommandSplitButton();
			this.xLabel = new ValleLia.Forms.Controls.Label();
			this.yLabel = new ValleLia.Forms.Controls.Label();
			this.zLabel = new ValleLia.Forms.Controls.Label();
			this.progressPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.progressLabel = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.Label();
			this.reviseFixLengthLabel = new ValleLia.Forms.Controls.CaretLabel();
			this.questionDisplayButton = new ValleLia.Forms.Controls.CommandButton();
			this.crossMarkDisplayButton = new ValleLia.Forms.Controls.CommandButton();
			this.showClipHideEntityButton = new ValleLia.Forms.Controls.CommandButton();
			this.checkModeButton = new ValleLia.Forms.Controls.SplitFlatButton();
			this.measureRubberButton = new ValleLia.Forms.Controls.CommandButton();
			this.basepointDisplayButton = new ValleLia.Forms.Controls.CommandButton();
			this.progressPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// border
			// 
			resources.ApplyResources(this.border, "border");
			this.border.BackColor = System.Drawing.SystemColors.ControlDark;
			this.border.Name = "border";
			// 
			// messageLabel
			// 
			resources.ApplyResources(this.messageLabel, "messageLabel");
			this.messageLabel.Name = "messageLabel";
			// 
			// paperButton
			// 
			resources.ApplyResources(this.paperButton, "paperButton");
			this.paperButton.Argument = "Paper";
			this.paperButton.CheckOnClick = true;
			this.paperButton.Command = "Doc.ModeChange";
			this.paperButton.CommandOnCurrentForm = true;
			this.paperButton.HelpTopic = "Guide.PaperAndModel";
			this.paperButton.Name = "paperButton";
			this.paperButton.ShowDisableChecked = true;
			this.paperButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			// 
			// modelButton
			// 
			resources.ApplyResources(this.modelButton, "modelButton");
			this.modelButton.Argument = "Model";
			this.modelButton.CheckOnClick = true;
			this.modelButton.Command = "Doc.ModeChange";
			this.modelButton.CommandOnCurrentForm = true;
			this.modelButton.HelpTopic = "Guide.PaperAndModel";
			this.modelButton.Name = "modelButton";
			this.modelButton.ShowDisableChecked = true;
			this.modelButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			// 
			// fitButton
			// 
			resources.ApplyResources(this.fitButton, "fitButton");
			this.fitButton.Command = "Child.Zoom.Fit";
			this.fitButton.CommandOnCurrentForm = true;
			this.fitButton.Name = "fitButton";
			this.fitButton.ShowImage = true;
			this.fitButton.ShowText = false;
			// 
			// zoomListButton
			// 
			resources.ApplyResources(this.zoomListButton, "zoomListButton");
			this.zoomListButton.CaptionButtonMode = false;
			this.zoomListButton.DropDownDirectionAbove = true;
			this.zoomListButton.HelpTopic = "Child.Zoom";
			this.zoomListButton.LargeImage = true;
			this.zoomListButton.Name = "zoomListButton";
			this.zoomListButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			// 
			// drawWidthButton
			// 
			resources.ApplyResources(this.drawWidthButton, "drawWidthButton");
			this.drawWidthButton.Command = "Main.DrawWidth";
			this.drawWidthButton.HelpTopic = null;
			this.drawWidthButton.Name = "drawWidthButton";
			this.drawWidthButton.ShowImage = true;
			this.drawWidthButton.ShowText = false;
			// 
			// xLabel
			// 
			resources.ApplyResources(this.xLabel, "xLabel");
			this.xLabel.AutoEllipsis = true;
			this.xLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.xLabel.HelpTopic = "Guide.Architecture";
			this.xLabel.Name = "xLabel";
			// 
			// yLabel
			// 
			resources.ApplyResources(this.yLabel, "yLabel");
			this.yLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.yLabel.HelpTopic = "Guide.Architecture";
			this.yLabel.Name = "yLabel";
			// 
			// zLabel
			// 
			resources.ApplyResources(this.zLabel, "zLabel");
			this.zLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.zLabel.HelpTopic = "Guide.Architecture";
			this.zLabel.Name = "zLabel";
			this.zLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ZLabel_MouseDown);
			// 
			// progressPanel
			// 
			resources.ApplyResources(this.progressPanel, "progressPanel");
			this.progressPanel.Controls.Add(this.progressLabel);
			this.progressPanel.Controls.Add(this.progressBar);
			this.progressPanel.Name = "progressPanel";
			// 
			// progressLabel
			// 
			this.progressLabel.AutoEllipsis = true;
			resources.ApplyResources(this.progressLabel, "progressLabel");
			this.progressLabel.Name = "progressLabel";
			this.progressLabel.UseMnemonic = false;
			// 
			// progressBar
			// 
			resources.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.Name = "progressBar";
			this.progressBar.Paint += new System.Windows.Forms.PaintEventHandler(this.ProgressBar_Paint);
			// 
			// reviseFixLengthLabel
			// 
			resources.ApplyResources(this.reviseFixLengthLabel, "reviseFixLengthLabel");
			this.reviseFixLengthLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.reviseFixLengthLabel.HelpTopic = "Cmd.Operation.ReviseFixLength";
			this.reviseFixLengthLabel.Name = "reviseFixLengthLabel";
			this.reviseFixLengthLabel.Click += new System.EventHandler(this.ReviseFixLengthLabel_Click);
			// 
			// questionDisplayButton
			// 
			resources.ApplyResources(this.questionDisplayButton, "questionDisplayButton");
			this.questionDisplayButton.Command = "Doc.QuestionDisplay";
			this.questionDisplayButton.CommandOnCurrentForm = true;
			this.questionDisplayButton.Name = "questionDisplayButton";
			this.questionDisplayButton.ShowImage = true;
			this.questionDisplayButton.ShowText = false;
			// 
			// crossMarkDisplayButton
			// 
			resources.ApplyResources(this.crossMarkDisplayButton, "crossMarkDisplayButton");
			this.crossMarkDisplayButton.Command = "Doc.CrossMarkDisplay";
			this.crossMarkDisplayButton.CommandOnCurrentForm = true;
			this.crossMarkDisplayButton.Name = "crossMarkDisplayButton";
			this.crossMarkDisplayButton.ShowImage = true;
			this.crossMarkDisplayButton.ShowText = false;
			// 
			// showClipHideEntityButton
			// 
			resources.ApplyResources(this.showClipHideEntityButton, "showClipHideEntityButton");
			this.showClipHideEntityButton.Command = "Main.ShowClipHideEntity";
			this.showClipHideEntityButton.Name = "showClipHideEntityButton";
			this.showClipHideEntityButton.ShowImage = true;
			this.showClipHideEntityButton.ShowText = false;
			// 
			// checkModeButton
			// 
			resources.ApplyResources(this.checkModeButton, "checkModeButton");
			this.checkModeButton.ButtonImageKey = "Doc.CheckMode";
			this.checkModeButton.HelpTopic = "Doc.CheckMode";
			this.checkModeButton.Name = "checkModeButton";
			this.checkModeButton.ShowImage = true;
			this.checkModeButton.DropDownButtonClick += new System.EventHandler(this.CheckModeButton_DropDownButtonClick);
			this.checkModeButton.ButtonClick += new System.EventHandler(this.CheckModeButton_ButtonClick);
			// 
			// measureRubberButton
			// 
			resources.ApplyResources(this.measureRubberButton, "measureRubberButton");
			this.measureRubberButton.Command = "Main.MeasureRubber";
			this.measureRubberButton.Name = "measureRubberButton";
			this.measureRubberButton.ShowImage = true;
			this.measureRubberButton.ShowText = false;
			// 
			// basepointDisplayButton
			// 
			resources.ApplyResources(this.basepointDisplayButton, "basepointDisplayButton");
			this.basepointDisplayButton.Command = "Main.BasepointDisplay";
			this.basepointDisplayButton.Name = "basepointDisplayButton";
			this.basepointDisplayButton.ShowImage = true;
			this.basepointDisplayButton.ShowText = false;
			// 
			// StatusPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.basepointDisplayButton);
			this.Controls.Add(this.checkModeButton);
			this.Controls.Add(this.measureRubberButton);
			this.Controls.Add(this.showClipHideEntityButton);
			this.Controls.Add(this.crossMarkDisplayButton);
			this.Controls.Add(this.questionDisplayButton);
			this.Controls.Add(this.reviseFixLengthLabel);
			this.Controls.Add(this.progressPanel);
			this.Controls.Add(this.zLabel);
			this.Controls.Add(this.yLabel);
			this.Controls.Add(this.xLabel);
			this.Controls.Add(this.drawWidthButton);
			this.Controls.Add(this.zoomListButton);
			this.Controls.Add(this.fitButton);
			this.Controls.Add(this.modelButton);
			this.Controls.Add(this.paperButton);
			this.Controls.Add(this.messageLabel);
			this.Controls.Add(this.border);
			this.Name = "StatusPanel";
			this.progressPanel.ResumeLayout(false);
			this.progressPanel.PerformLayout();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// モデル表示が選択されているか
		/// </summary>
        public bool Model
		{
			// Mirrors the button's checked state, which SetMode sets and a click toggles through
			// CheckOnClick.
			get 
			{
				bool returnValue = this.modelButton.Checked;
				GC.KeepAlive(this);
				return returnValue;
			}
		}

		/// <summary>
		/// 紙面表示が選択されているか
		/// </summary>
        public bool Paper
		{
			get 
			{
				bool returnValue = this.paperButton.Checked;
				GC.KeepAlive(this);
				return returnValue;
			}
		}

		/// <summary>
		/// 砂時計カーソルを無効化するか
		/// </summary>
        public virtual bool DisabledWaitCursor
		{
			// When true, the full StartProgress leaves the main form's cursor unchanged.
			get { return this.disabledWaitCursor; }
			set { this.disabledWaitCursor = value; }
		}

		/// <summary>
		/// 進捗インジケータを表示中か
		/// </summary>
        public virtual bool EnabledProgress
		{
			get 
			{
				// Progress counts as active exactly while the progress panel is visible, and
				// SetProgressValue does nothing otherwise.
				bool returnValue = this.progressPanel.Visible;
				GC.KeepAlive(this);
				return returnValue;
			}
		}

		/// <summary>
		/// 処理中断中か
		/// </summary>
        public virtual bool StopProgress
		{
			get { return this.stopProgress; }
			set { this.stopProgress = value; }
		}

		/// <summary>
		/// 進捗ダイアログ
		/// </summary>
        public virtual Form Dialog
		{
			// Null unless the current run was started with a dialog title.
			get { return this.dialog; }
		}
		
		/// <summary>
		/// ボタン状態更新
		/// </summary>
        public void UpdateState()
		{
			// Lets each command button re-query its own command state before the distance key-in
			// label is refreshed from the main form.
			drawWidthButton.UpdateState();
			questionDisplayButton.UpdateState();
			crossMarkDisplayButton.UpdateState();
			basepointDisplayButton.UpdateState();
			showClipHideEntityButton.UpdateState();
			measureRubberButton.UpdateState();
			// One status object serves both queries below; it is reset between them so the second
			// result is not mixed with the first.
			ValleLia.Tools.CommandStatus commandStatus = new ValleLia.Tools.CommandStatus();
			// 相対距離入力ラベル
			string command = "Cmd.Operation.ReviseFixLength";
			Application.MainForm.OnCommandStatus(command, commandStatus);
			if (commandStatus.Enabled)
			{
				this.reviseFixLengthLabel.ForeColor = SystemColors.ControlText;
				this.reviseFixLengthLabel.BackColor = SystemColors.Info;
				// While key-in is enabled, the label shows the status value returned for the
				// command.
				this.reviseFixLengthLabel.Text = commandStatus.Value;
				commandStatus.Reset();
				// 相対距離入力ONでドキュメントにフォーカスがある時にカーソルを表示
				command = "Doc.ContainsFocus";
				Application.MainForm.OnCommandStatus(command, commandStatus);
				// The caret appears only when key-in is enabled and the document also has focus.
				this.reviseFixLengthLabel.ShowCaret = commandStatus.Enabled;
			}
			else
			{
				this.reviseFixLengthLabel.ShowCaret = false;
				this.reviseFixLengthLabel.ForeColor = SystemColors.GrayText;
				this.reviseFixLengthLabel.BackColor = SystemColors.Control;
				// When key-in is disabled, the label is greyed out and shows a fixed placeholder
				// caption.
				this.reviseFixLengthLabel.Text = "距離キーイン";
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// メッセージの表示
		/// </summary>
		public void SetMessage(String message)
		{
			// The update is skipped while a message is pinned, and also when the text is
			// unchanged, to avoid a needless repaint.
			if ((this.message == null) && (this.messageLabel.Text != message))
			{
				this.messageLabel.Text = message;
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// モードボタンの状態を更新する
		/// </summary>
        public void SetMode(bool enabled, bool paper, bool model)
		{
			// Each property is written only when it changes, so repeated calls with the same state
			// do not repaint the buttons.
			if (this.paperButton.Enabled != enabled)
			{
				this.paperButton.Enabled = enabled;
			}
			if (this.paperButton.Checked != paper)
			{
				this.paperButton.Checked = paper;
			}
			if (this.modelButton.Enabled != enabled)
			{
				this.modelButton.Enabled = enabled;
			}
			if (this.modelButton.Checked != model)
			{
				this.modelButton.Checked = model;
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// ズームボタンの状態を更新する
		/// </summary>
        public void SetZoom(bool enabled, Double ratio)
		{
			if (this.fitButton.Enabled != enabled)
			{
				this.fitButton.Enabled = enabled;
			}
			if (this.zoomListButton.Enabled != enabled)
			{
				this.zoomListButton.Enabled = enabled;
			}
			String zoomString;
			// A ratio of zero blanks the zoom caption.
			if (ratio == 0.0)
			{
				zoomString = String.Empty;
			}
			else
			{
				Double percent = ratio * 100.0;
				Double percent0 = Calc.Round( percent, 0 );
				Double percent1 = Calc.Round( percent, 1 );
				Double percent2 = Calc.Round( percent, 2 );
				// The decimals depend on size. Ratio 0.005 gives 0.5 and shows "0.50%", ratio 0.25
				// gives 25 and shows "25.0%", and ratio 1.5 gives 150 and shows "150%".
				if ( percent2 < 1 ) {
					zoomString = $"{percent2:0.00}%";
				}else 	if ( percent1 < 100 ) {
					zoomString = $"{percent1:0.0}%";
				}else {
					zoomString = $"{percent0:0}%";
				}
			}
			if (this.zoomListButton.ButtonText != zoomString)
			{
				this.zoomListButton.ButtonText = zoomString;
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 図面チェックボタンの状態を更新する
		/// </summary>
        public void SetCheckModeSetting(CheckModeSetting setting)
		{
			// A null setting disables the button but leaves its checked and drop-down states as
			// they were.
			if (setting != null)
			{
				if (!this.checkModeButton.Enabled)
				{
					this.checkModeButton.Enabled = true;
				}
				bool isCheck = setting.CheckMode;
				if (this.checkModeButton.Checked != isCheck)
				{
					this.checkModeButton.Checked = isCheck;
				}
				// ドロップダウンボタンの有効化
				if (this.checkModeButton.DropDownButtonEnabled != setting.CheckMode)
				{
					// The settings drop-down is usable only while check mode is on.
					this.checkModeButton.DropDownButtonEnabled = setting.CheckMode;
				}			
			}
			else
			{
				if (this.checkModeButton.Enabled)
				{
					this.checkModeButton.Enabled = false;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 座標表現を文字列で指定する。
		/// </summary>
		public virtual void SetPoint(String x, String y, String z)
		{
			this.xLabel.Text = x;
			this.yLabel.Text = y;
			this.zLabel.Text = z;
			// Update paints the new coordinates at once, so they track the cursor even while the
			// message loop is busy.
			this.xLabel.Update();
			this.yLabel.Update();
			this.zLabel.Update();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 座標表現を非表示にする。
		/// </summary>
		public virtual void SetPoint()
		{
			// Clears the three labels without forcing a synchronous repaint.
			this.xLabel.Text = String.Empty;
			this.yLabel.Text = String.Empty;
			this.zLabel.Text = String.Empty;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 表示するメッセージ
		/// </summary>
		/// <param name="msg">メッセージ</param>
		public virtual void ShowMessage(String msg)
		{
			// Pins the text; SetMessage calls are ignored until HideMessage.
			this.message = msg;
			this.messageLabel.Text = msg;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// メッセージを表示から消す
		/// </summary>
		public virtual void HideMessage()
		{
			// Only removes the pin; the text stays until the next SetMessage.
			this.message = null;
		}

		/// <summary>
		/// 処理開始_進捗を表示にしてから処理中断を有効にする時用
		/// </summary>
        public virtual void StartProgress(int startPosition, int endPosition, int minimum, int maximum, int step)
		{
			// This overload only resets the ranges and timers. It does not show the panel, reset
			// cancellation or change the cursor, so the panel must already be visible.
			this.progressStartPosition = startPosition;
			this.progressEndPosition = endPosition;
			this.progressPosition = startPosition;
			// Draws the bar at its start position right away instead of waiting for the first
			// throttled refresh.
			this.progressPanel.Refresh();
			if (this.dialog != null)
			{
				this.dialog.Value = this.progressPosition;
			}
			this.progressMinimum = minimum;
			this.progressMaximum = maximum;
			this.progressCurrent = minimum;
			this.progressStep = step;
			// Both timers restart here, so the first repaint and event pump come only after their
			// intervals have passed.
			this.refreshTime = this.eventTime = DateTime.Now;
		}

		/// <summary>
		/// 処理開始_途中中止モード
		/// </summary>
        public virtual void StartProgress(bool enableCancel, String message, int startPosition, int endPosition, int minimum, int maximum, int step, String dialogTitle, Form owner)
		{
			if (!this.DisabledWaitCursor)
			{
				Application.MainForm.Cursor = Cursors.WaitCursor;
			}
			this.enableCancelProgress = enableCancel;
			// Clears any cancellation left over from a previous run.
			this.cancelProgress = false;
			String labelMessage = message;
			if (enableCancel)
			{
				labelMessage = message + "（ESCキーで中止します）";
			}
			// Auto-sizing first measures how wide the full label text wants to be.
			this.progressLabel.AutoSize = true;
			this.progressLabel.Text = labelMessage;
			this.messageLabel.Visible = false;
			this.progressPanel.Visible = true;
			// If the bar was pushed past the panel edge, the label shrinks by the overflow.
			// Example: panel 400, label 450, bar right edge 600 gives delta -150 and a label width
			// of 250, so the bar ends at 400 and AutoEllipsis trims the text.
			if (this.progressPanel.Width < this.progressBar.Right)
			{
				int deltaLabelWidth = this.progressLabel.Width - this.progressBar.Right;
				int progressWidth = this.progressPanel.Width + deltaLabelWidth;
				this.progressLabel.AutoSize = false;
				this.progressLabel.Width = progressWidth;
			}
			// Runs after the panel is made visible, so the bar is painted at the start position.
			this.StartProgress(startPosition, endPosition, minimum, maximum, step);
			if (!String.IsNullOrEmpty(dialogTitle))
			{
				// The dialog is shown modeless over owner; its Value and Cancel are synced only
				// inside the throttled blocks and in EndProgress.
				this.dialog = new ProgressDialog();
				this.dialog.Title = dialogTitle;
				this.dialog.Message = message;
				this.dialog.VisibleCancel = enableCancel;
				this.dialog.Show(owner);
			}
			GC.KeepAlive(this);
		}
		public virtual void StartProgress(bool enableCancel, String message, int startPosition, int endPosition, int minimum, int maximum, int step)
		{
			this.StartProgress(enableCancel, message, startPosition, endPosition, minimum, maximum, step, null, null);
		}
		public virtual void StartProgress(bool enableCancel, String message, int minimum, int maximum, int step, String dialogTitle, Form owner)
		{
			// These shorter overloads fix the bar range to 0..100. The final one also uses values
			// 0..100 with a step of 1 and no dialog.
			this.StartProgress(enableCancel, message, 0, 100, minimum, maximum, step, dialogTitle, owner);
		}
		public virtual void StartProgress(bool enableCancel, String message, int minimum, int maximum, int step)
		{
			this.StartProgress(enableCancel, message, 0, 100, minimum, maximum, step, null, null);
		}
		public virtual void StartProgress(bool enableCancel, String message)
		{
			this.StartProgress(enableCancel, message, 0, 100, 0, 100, 1, null, null);
		}

		/// <summary>
		/// 進捗の値を設定する内部処理
		/// </summary>
		public virtual bool SetProgressValue(int value)
		{
			// When no progress is shown, the call only reports the cancellation flag.
			if (!this.EnabledProgress)
			{
				return cancelProgress;
			}
			this.progressCurrent = value;
			// Linear mapping. Example: min 0, max 200, start 0, end 100 and value 50 give
			// 50/200*100 = 25.
			this.progressPosition = (int)((double)(value - this.progressMinimum) / (this.progressMaximum - this.progressMinimum) * (this.progressEndPosition - this.progressStartPosition)) + this.progressStartPosition;
			DateTime current = DateTime.Now;
			TimeSpan elapsed = current - this.refreshTime;
			// Repaints at most every 0.1 seconds, so tight loops do not spend their time painting.
			if (elapsed.TotalSeconds > 0.1)
			{
				// 0.1秒ごとに描画の更新
				this.progressPanel.Refresh();
				if (this.dialog != null)
				{
					this.dialog.Value = this.progressPosition;
				}
				refreshTime = current;
			}
			TimeSpan interval = current - this.eventTime;
			if (interval.TotalSeconds > 0.5)
			{
				// 0.5秒ごとにイベント処理を呼ぶ
				System.Windows.Forms.Application.DoEvents();
				if (!this.cancelProgress)
				{
					// The dialog's cancel state is read only right after pumping, because that is
					// when a click could have been handled.
					if ((this.dialog != null) && this.dialog.Cancel)
					{
						this.cancelProgress = true; 
					}
				}
				this.eventTime = current;
			}
			return cancelProgress;
		}

		/// <summary>
		/// 現在の値
		/// </summary>
		public virtual int GetProgressValue()
		{
			return this.progressCurrent;
		}
		
		/// <summary>
		/// 進捗を１ステップ進める。
		/// 戻り値は処理を中断するか。
		/// </summary>
		public virtual bool PerformStepProgressValue()
		{
			// Advances from the last set value. Example: current 10 and step 5 set 15.
			return this.SetProgressValue(this.progressStep + this.progressCurrent);
		}
		
		/// <summary>
		/// 他スレッドからの進捗の値を設定する内部処理
		/// </summary>
		public virtual bool SetProgressValueForParallel(int value)
		{
			if (!this.EnabledProgress)
			{
				return cancelProgress;
			}
			// The lock on this instance serializes concurrent callers while they update the shared
			// progress fields.
			System.Threading.Monitor.Enter(this);
			// On a non-UI thread only the values change; repaint and event pumping happen only
			// when a UI-thread call reaches its interval.
			bool invokeRequired = this.progressBar.InvokeRequired;
			try
			{
				this.progressCurrent = value;
				int progressMin = this.progressMinimum;
				double v = (double)(value - progressMin) / (this.progressMaximum - progressMin);
				int progressStart = this.progressStartPosition;
				this.progressPosition = (int)((this.progressEndPosition - progressStart) * v) + progressStart;
				DateTime current = DateTime.Now;
				DateTime eventInvokeTime = current;
				TimeSpan elapsed = current - this.refreshTime;
				// Uses longer intervals than the single-threaded path: 0.2 seconds for repaint and
				// 1 second for pumping.
				if (elapsed.TotalSeconds > 0.2 && !invokeRequired) 
				{
					// 0.2秒ごとに描画の更新
					this.progressPanel.Refresh();
					if (this.dialog != null)
					{
						this.dialog.Value = this.progressPosition;
					}
					refreshTime = eventInvokeTime;
				}
				TimeSpan interval = current - this.eventTime;
				if (interval.TotalSeconds > 1 && !invokeRequired) 
				{
					// 1秒ごとにイベント処理を呼ぶ
					System.Windows.Forms.Application.DoEvents();
					if (!this.cancelProgress)
					{
						if ((this.dialog != null) && this.dialog.Cancel)
						{
							this.cancelProgress = true; 
						}
					}
					this.eventTime = eventInvokeTime;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
			return cancelProgress;
		}

		/// <summary>
		/// 他スレッドからの進捗を１ステップ進める。
		/// 戻り値は処理を中断するか。
		/// </summary>
		public virtual bool PerformStepProgressValueForParallel()
		{
			// Same stepping as PerformStepProgressValue, routed through the locked variant.
			return this.SetProgressValueForParallel(this.progressStep + this.progressCurrent);
		}
		
		/// <summary>
		/// 処理中断押下を判定
		/// </summary>
		/// <returns>true:処理中断して良い</returns>
		public virtual bool IsCancelProgress()
		{
			return this.cancelProgress;
		}

		/// <summary>
		/// 処理終了_進捗を消す
		/// </summary>
		public virtual void EndProgress(bool update)
		{
			// Snaps the bar to its end position and paints it once more before hiding it, then
			// restores the message label.
			this.progressPosition = this.progressEndPosition;
			this.progressPanel.Refresh();
			if (this.dialog != null)
			{
				this.dialog.Value = this.progressPosition;
			}
			this.messageLabel.Visible = true;
			this.progressPanel.Visible = false;
			if (this.dialog != null)
			{
				this.dialog.Close();
				this.dialog = null;
			}
			// Deferred invalidations are applied in one pass here and then dropped.
			foreach (Control control in this.invalidateControls)
			{
				control.Invalidate();
			}
			this.invalidateControls.Clear();
			if (update)
			{
				// update requests a synchronous repaint of this panel.
				this.Update();
			}
		}

		/// <summary>
		/// エスケープキー押下を知らせる
		/// </summary>
		public virtual void EscapeKeyDown()
		{
			// Always records the key; it cancels the run only when the current progress allows
			// cancellation.
			escapeKeyDown = true;
			if (this.enableCancelProgress)
			{
				this.cancelProgress = true;
			}
		}

		/// <summary>
		/// エスケープキー押下を調べる
		/// </summary>
		public virtual bool IsEscapeKeyDown()
		{
			return this.escapeKeyDown;
		}
		
		public virtual void ClearEscapeKeyDown()
		{
			this.escapeKeyDown = false;
		}		

		/// <summary>
		/// Duplicates are ignored; the list is drained only by EndProgress.
		/// </summary>
		public virtual void SetInvalidateControl(Control control)
		{
			if (!this.invalidateControls.Contains(control))
			{
				this.invalidateControls.Add(control);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A right-click opens a two-item menu for floor height direction, with the item matching
		/// FloorHeightSetting.LookUp checked.
		/// </summary>
		private void ZLabel_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				EventHandler click = new EventHandler(ZLabelMenu_Click);
				ContextMenuStrip contextMenu = new ContextMenuStrip();
				ToolStripMenuItem lookUp = new ToolStripMenuItem();
				lookUp.Text = "見上げ";
				lookUp.Name = "LookUp";
				lookUp.Checked = ValleLia.Tools.FloorHeightSetting.LookUp;
				lookUp.Click += click;
				contextMenu.Items.Add(lookUp);
				ToolStripMenuItem lookDown = new ToolStripMenuItem();
				lookDown.Text = "見下げ";
				lookDown.Name = "LookDown";
				lookDown.Checked = ValleLia.Tools.FloorHeightSetting.LookUp == false;
				lookDown.Click += click;
				contextMenu.Items.Add(lookDown);
				Point location = this.zLabel.Location;
				// The menu opens above and to the right of the Z label's position within this
				// panel.
				ValleLia.Application.ContextMenu.Show(contextMenu, this, location, ToolStripDropDownDirection.AboveRight);
			}
			GC.KeepAlive(this);
		}

		private void ZLabelMenu_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem listItem = sender as ToolStripMenuItem;
			if (listItem != null)
			{
				// Only the item named "LookUp" turns the setting on; any other item turns it off,
				// and shading is then redrawn.
				ValleLia.Tools.FloorHeightSetting.LookUp = listItem.Name == "LookUp";
				Application.MainForm.RedrawShading();
			}
			GC.KeepAlive(this);
		}
		private void ReviseFixLengthLabel_Click(object sender, EventArgs e)
		{
			// Clicking the distance key-in label only shows an explanation of how to use it.
			ValleLia.Application.MessageBox.ShowInformation("距離キーインが有効の時、キーボードから直接\n数値を入力することができます。", "距離キーイン");
			GC.KeepAlive(this);
		}

		private void ProgressBar_Paint(Object sender, PaintEventArgs e)
		{
			// Paints the progressPosition value into the clip rectangle of the paint event.
			ControlPaint.DrawProgressBar(e.Graphics, e.ClipRectangle, this.progressPosition);
			GC.KeepAlive(this);
		}
		private void CheckModeButton_ButtonClick(object sender, EventArgs e)
		{
			// Sends the check-mode command with the button's screen position and the form's handle
			// as pipe-separated arguments.
			Form form = this.FindForm();
			Point location = this.PointToScreen( this.checkModeButton.Location );
			IntPtr handle = form.Handle;
			Application.MainForm.OnCommand($"Doc.CheckMode|{location.X}|{location.Y}|{handle}", form );
			GC.KeepAlive(this);
		}

		private void CheckModeButton_DropDownButtonClick(object sender, EventArgs e)
		{
			Form form = this.FindForm();
			Point location = this.PointToScreen( this.checkModeButton.Location );
			// The settings variant anchors at the button's right edge instead of its left.
			location.X += this.checkModeButton.Size.Width;
			IntPtr handle = form.Handle;
			Application.MainForm.OnCommand($"Doc.CheckModeSetting|{location.X}|{location.Y}|{handle}", form );
			GC.KeepAlive(this);
		}
	}
}
