/*
 * Provides a command panel for an export that picks its range (all, current view or selected
 * entities) with radio buttons and offers Start and Option buttons. The range choice and the
 * include-external flag are loaded from and saved to application parameters through
 * AcquireParameters and UpdateParameters. Clicking Start or changing a radio button raises a
 * public event with the panel as sender, so the owner responds without reaching the inner
 * controls. The Option button opens a drop-down dialog whose checkbox changes write straight back
 * into IncludeExtarnal.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Drawing
{
	public class RmcExportPanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// 出力対象の範囲
		/// </summary>
		public enum SaveOptions
		{
			All = 0,
			Current = 1,
			Selected = 2
		}

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		#region イベントハンドラの定義
		/// <summary>
		/// These fields back the custom add/remove accessors of the two public events.
		/// </summary>
		private System.EventHandler rmcExportStart_Click;
		private System.EventHandler rmcRadioButton_Click;
		#endregion

		#region プライベートメンバ変数
		private FlatButton buttonOption;
		private FlatButton buttonStart;
		private RadioButton radioButtonSelectEntities;
		private RadioButton radioButtonCurrentView;
		private RadioButton radioButtonAll;
		private Panel saveTypePanel;
		private Panel startButtonpanel;

		/// <summary>
		/// Held only in memory until UpdateParameters persists it; AcquireParameters defaults it to
		/// true.
		/// </summary>
		private bool includeExtarnal;
		#endregion

		public RmcExportPanel()
		{
			bool okFlag = false;
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				this.InitializeComponent();

				Application.DpiHelper.SetupDefaultFont(this);
				this.Text = "開始";

				okFlag = true;
			}
			finally
			{
				if (!okFlag)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
					GC.KeepAlive(this);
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

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RmcExportPanel));
            this.buttonOption = new ValleLia.Forms.Controls.FlatButton();
            this.buttonStart = new ValleLia.Forms.Controls.FlatButton();
            this.radioButtonSelectEntities = new System.Windows.Forms.RadioButton();
            this.radioButtonCurrentView = new System.Windows.Forms.RadioButton();
            this.radioButtonAll = new System.Windows.Forms.RadioButton();
            this.saveTypePanel = new System.Windows.Forms.Panel();
            this.startButtonpanel = new System.Windows.Forms.Panel();
            this.saveTypePanel.SuspendLayout();
            this.startButtonpanel.SuspendLayout();
            this.SuspendLayout();
            // buttonOption
            resources.ApplyResources(this.buttonOption, "buttonOption");
            this.buttonOption.FlatStyle = false;
            this.buttonOption.Name = "buttonOption";
            this.buttonOption.Click += new System.EventHandler(this.ButtonOption_Click);
            // buttonStart
            resources.ApplyResources(this.buttonStart, "buttonStart");
            this.buttonStart.ButtonImageKey = "Cmd.Operation.Enter";
            this.buttonStart.FlatStyle = false;
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.ShowImage = true;
            this.buttonStart.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonStart.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonStart.Click += new System.EventHandler(this.ButtonStart_Click);
            // radioButtonSelectEntities
            resources.ApplyResources(this.radioButtonSelectEntities, "radioButtonSelectEntities");
            this.radioButtonSelectEntities.Name = "radioButtonSelectEntities";
            this.radioButtonSelectEntities.UseVisualStyleBackColor = true;
            this.radioButtonSelectEntities.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // radioButtonCurrentView
            resources.ApplyResources(this.radioButtonCurrentView, "radioButtonCurrentView");
            this.radioButtonCurrentView.Name = "radioButtonCurrentView";
            this.radioButtonCurrentView.UseVisualStyleBackColor = true;
            this.radioButtonCurrentView.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // radioButtonAll
            resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
            this.radioButtonAll.Checked = true;
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.TabStop = true;
            this.radioButtonAll.UseVisualStyleBackColor = true;
            this.radioButtonAll.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // saveTypePanel
            resources.ApplyResources(this.saveTypePanel, "saveTypePanel");
            this.saveTypePanel.Controls.Add(this.radioButtonSelectEntities);
            this.saveTypePanel.Controls.Add(this.radioButtonCurrentView);
            this.saveTypePanel.Controls.Add(this.radioButtonAll);
            this.saveTypePanel.Name = "saveTypePanel";
            // startButtonpanel
            resources.ApplyResources(this.startButtonpanel, "startButtonpanel");
            this.startButtonpanel.Controls.Add(this.buttonStart);
            this.startButtonpanel.Controls.Add(this.buttonOption);
            this.startButtonpanel.Name = "startButtonpanel";
            // RmcExportPanel
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.startButtonpanel);
            this.Controls.Add(this.saveTypePanel);
            this.Name = "RmcExportPanel";
            this.saveTypePanel.ResumeLayout(false);
            this.saveTypePanel.PerformLayout();
            this.startButtonpanel.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 出力開始ボタンがクリックされたとき発生します
		/// </summary>
		public event EventHandler RmcExportStart_Click
		{
			// Synchronized locks on the instance, so concurrent add and remove calls cannot lose
			// each other's handler.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				this.rmcExportStart_Click =
					(EventHandler)Delegate.Combine(rmcExportStart_Click, value);
				GC.KeepAlive(this);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				this.rmcExportStart_Click =
					(EventHandler)Delegate.Remove(this.rmcExportStart_Click, value);
				GC.KeepAlive(this);
			}
		}
		protected void raise_RmcExportStart_Click(object value0, System.EventArgs value1)
		{
			// Reading the field into a local first keeps a concurrent remove from nulling it
			// between the check and the call.
			EventHandler currentDelegate = this.rmcExportStart_Click;
			if (currentDelegate != null)
			{
				currentDelegate(value0, value1);
			}
		}

		/// <summary>
		/// ラジオボタンのチェック状態が変更されたとき発生します
		/// </summary>
		public event EventHandler RmcRadioButton_Click
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				this.rmcRadioButton_Click =
					(EventHandler)Delegate.Combine(rmcRadioButton_Click, value);
				GC.KeepAlive(this);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				this.rmcRadioButton_Click =
					(EventHandler)Delegate.Remove(this.rmcRadioButton_Click, value);
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Runs on every CheckedChanged. Because both the cleared and the newly checked button fire
		/// that event, one switch raises this event twice.
		/// </summary>
		protected void raise_RmcRadioButton_Click(object value0, System.EventArgs value1)
		{
			EventHandler currentDelegate = this.rmcRadioButton_Click;
			if (currentDelegate != null)
			{
				currentDelegate(value0, value1);
			}
		}

		/// <summary>
		///  出力対象の範囲を設定/調査する
		/// </summary>
		public SaveOptions SaveOption
		{
			// The checks run in order, All then Current, and anything else counts as Selected,
			// including the case where no button is checked.
			get
			{
				if (radioButtonAll.Checked)
				{
					GC.KeepAlive(this);
					return SaveOptions.All;
				}
				else if (radioButtonCurrentView.Checked)
				{
					GC.KeepAlive(this);
					return SaveOptions.Current;
				}

				return SaveOptions.Selected;
			}

			// Any value other than All or Current, including an out-of-range cast, selects the
			// entities option. The other radio buttons clear because they share saveTypePanel, and
			// this can raise RmcRadioButton_Click.
			set
			{
				if (value == SaveOptions.All)
				{
					radioButtonAll.Checked = true;
				}
				else if (value == SaveOptions.Current)
				{
					radioButtonCurrentView.Checked = true;
				}
				else
				{
					radioButtonSelectEntities.Checked = true;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// アーキキャド出力オプション：外部参照と外部イベントを含める
		/// <br>TRUE: 外部参照と外部イベントを含める</br>
		/// <br>FALSE: 含めない</br>
		/// </summary>
		public bool IncludeExtarnal
		{
			get
			{
				return includeExtarnal;
			}
			set
			{
				includeExtarnal = value;
			}
		}

		#region ICommandChildPanel implementation
		/// <summary>
		/// The defaults are All and true when the parameters are missing. Assigning SaveOption can
		/// raise the radio-button event while loading.
		/// </summary>
		public virtual void AcquireParameters()
        {
            string id;
            id = "CmdPanel.Drawing.RmcExportPanel.SaveOption";
            this.SaveOption =
                        Application.Parameters.GetEnum<SaveOptions>(id, SaveOptions.All);

            id = "CmdPanel.Drawing.RmcExportPanel.IncludeExtarnal";
            this.IncludeExtarnal =
                            Application.Parameters.GetBoolean(id, true);

			// The Start button is disabled only when Selected is loaded; other options leave its
			// enabled state unchanged.
			if(this.SaveOption == SaveOptions.Selected)
			{
				this.SetEnabledRmcStart(false);
			}
        }

		/// <summary>
		/// The ids must match those read in AcquireParameters so that values round-trip between
		/// sessions.
		/// </summary>
		public virtual void UpdateParameters()
		{
			string id;
			id = "CmdPanel.Drawing.RmcExportPanel.SaveOption";
			Application.Parameters.SetValue<SaveOptions>(id, this.SaveOption);

			id = "CmdPanel.Drawing.RmcExportPanel.IncludeExtarnal";
			Application.Parameters.set_Boolean(id, this.IncludeExtarnal);
			GC.KeepAlive(this);
		}
		#endregion


		/// <summary>
		/// ExportOptionダイアログでのチェック状態変更時イベント
		/// </summary>
		private void ExportOption_CheckedChanged(
					object sender, System.EventArgs e)
		{
			// Events from any sender other than the option dialog are ignored.
			RmcExportOptionDialog control =
				sender as RmcExportOptionDialog;
			if (control != null)
			{
				//状態を変数に記録する
				this.IncludeExtarnal = control.IncludeExtarnal;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 出力開始ボタンの有効/無効状態を設定する
		/// </summary>
		public void SetEnabledRmcStart(bool isEnabled)
		{
			this.buttonStart.Enabled = isEnabled;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// オプションボタンClickイベント
		/// </summary>
		private void ButtonOption_Click(object sender, System.EventArgs e)
		{
			// A new dialog is built on each click and starts from the panel's current flag.
			RmcExportOptionDialog dialog = new RmcExportOptionDialog();
			// 状態
			dialog.IncludeExtarnal = this.IncludeExtarnal;

			// ダイアログのチェック状態変更時イベント
			dialog.ExportOption_CheckedChanged +=
				new EventHandler(ExportOption_CheckedChanged);

			// 表示位置を計算
			Rectangle dropDown = ValleLia.Forms.ControlPaint.GetDropDownBounds(
				this.RectangleToScreen(this.buttonOption.Bounds),
				dialog.Size);
			// The drop-down bounds come from the option button's rectangle converted to screen
			// coordinates and from the dialog's size.
			dialog.Bounds = dropDown;

			// ダイアログ表示
			dialog.Show(this);
		}

		/// <summary>
		/// 出力開始ボタンがクリックされたとき発生します
		/// </summary>
		private void ButtonStart_Click(object sender, System.EventArgs e)
		{
			// The panel, not the button, is passed as sender.
			this.raise_RmcExportStart_Click(this, e);
		}
		
		private void RadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			this.raise_RmcRadioButton_Click(this, e);
		}
	}
}
