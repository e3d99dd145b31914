/*
 * Lets the user pick one of three targets for the beam-penetration-area command and start it: all
 * (the default), the current selection, or the view. The three radio buttons share one parent, so
 * they act as a single group, and the Is* properties read and set that group. When the user
 * changes the choice, the Start button is disabled while the selection option is checked, and
 * OnRadioButton_Changed is raised. The Start click is passed on as OnButtonStart_Click.
 * AcquireParameters and UpdateParameters load and store the choice in Parameters, and the option
 * button opens a drop-down whose check changes come back out as External_CheckedChanged.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Entities;
using static ValleLia.Application;


namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// Create Beam Penetration [Area]に関する処理を提供します。
	/// </summary>
	public class BeamPenetrationAreaCreatePanel : UserControl, ICommandChildPanel
	{
		private RadioButton radioButtonSel;
		private RadioButton radioButtonAll;
		private FlatButton buttonStart;
		/// <summary>
		/// Each public event starts with an empty delegate, so the raise_ methods can call it even
		/// when nothing has subscribed.
		/// </summary>
		public event EventHandler OnButtonStart_Click = delegate { };
		private System.ComponentModel.Container components = null;
		public event EventHandler OnRadioButton_Changed = delegate { };
		public event EventHandler External_CheckedChanged = delegate { };
		private RadioButton radioButtonView;
		private FlatButton buttonOption;

		/// <summary>
		/// 新しいインスタンスを初期化します
		/// </summary>
		public BeamPenetrationAreaCreatePanel()
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			this.Text = "Start";
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。コード エディタでこのメソッドの
		/// 内容を変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(BeamPenetrationAreaCreatePanel));
			this.radioButtonSel = new RadioButton();
			this.radioButtonAll = new RadioButton();
			this.buttonStart = new FlatButton();
			this.radioButtonView = new RadioButton();
			this.buttonOption = new FlatButton();
			this.SuspendLayout();
			// 
			// radioButtonSel
			// 
			resources.ApplyResources(this.radioButtonSel, "radioButtonSel");
			this.radioButtonSel.Name = "radioButtonSel";
			this.radioButtonSel.UseVisualStyleBackColor = true;
			this.radioButtonSel.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButtonAll
			// 
			resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
			this.radioButtonAll.Checked = true;
			this.radioButtonAll.Name = "radioButtonAll";
			this.radioButtonAll.TabStop = true;
			this.radioButtonAll.UseVisualStyleBackColor = true;
			this.radioButtonAll.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// buttonStart
			// 
			resources.ApplyResources(this.buttonStart, "buttonStart");
			this.buttonStart.ButtonImageKey = "Cmd.Operation.Enter";
			this.buttonStart.FlatStyle = false;
			this.buttonStart.Name = "buttonStart";
			this.buttonStart.ShowImage = true;
			this.buttonStart.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Full;
			this.buttonStart.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Full;
			this.buttonStart.ButtonClick += new System.EventHandler(this.buttonStart_Click);
			// 
			// radioButtonView
			// 
			resources.ApplyResources(this.radioButtonView, "radioButtonView");
			this.radioButtonView.Name = "radioButtonView";
			this.radioButtonView.UseVisualStyleBackColor = true;
			this.radioButtonView.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// buttonOption
			// 
			resources.ApplyResources(this.buttonOption, "buttonOption");
			this.buttonOption.FlatStyle = false;
			this.buttonOption.Name = "buttonOption";
			this.buttonOption.ButtonClick += new System.EventHandler(this.buttonOption_ButtonClick);
			// 
			// BeamPenetrationAreaCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonOption);
			this.Controls.Add(this.radioButtonView);
			this.Controls.Add(this.buttonStart);
			this.Controls.Add(this.radioButtonSel);
			this.Controls.Add(this.radioButtonAll);
			this.Name = "BeamPenetrationAreaCreatePanel";
			this.ResumeLayout(false);
		}
		#endregion

		#region プロパティ

		/// <summary>
		/// 全て選択プロパティを設定または取得します。
		/// </summary>
		public bool IsAll
		{
			get { return this.radioButtonAll.Checked; }
			// The setter unchecks the other two options before it checks this one. Passing false
			// clears all three.
			set
			{
				this.radioButtonSel.Checked = !value;
				this.radioButtonView.Checked = !value;
				this.radioButtonAll.Checked = value;
			}
		}

		/// <summary>
		/// True when the view option is checked. The setter follows the same pattern as IsAll.
		/// </summary>
		public bool IsView
		{
			get { return this.radioButtonView.Checked; }
			set
			{
				this.radioButtonSel.Checked = !value;
				this.radioButtonAll.Checked = !value;
				this.radioButtonView.Checked = value;
			}
		}

		/// <summary>
		/// True when the selection option is checked. While it is true, radioButton_CheckedChanged
		/// keeps the Start button disabled.
		/// </summary>
		public bool IsSizeTypeSelected
		{
			get { return this.radioButtonSel.Checked; }
			set
			{
				this.radioButtonAll.Checked = !value;
				this.radioButtonView.Checked = !value;
				this.radioButtonSel.Checked = value;
			}
		}
		#endregion

		#region イベント

		#region ButtonStart_Clickイベント

		/// <summary>
		/// ButtonStart_Clickイベントを発生させます。
		/// </summary>
		/// <param name="e">イベント データを格納している EventArgs</param>
		protected void raise_OnButtonStart_Click(object sender, EventArgs e)
		{
			OnButtonStart_Click(sender, e);
		}
		#endregion

		#region RadioButton_Changedイベント

		protected void raise_OnRadioButton_Changed(object sender, EventArgs e)
		{
			OnRadioButton_Changed(sender, e);
		}
		#endregion

		#region External_CheckedChangedイベント

		protected void raise_External_CheckedChanged(object sender, EventArgs e)
		{
			External_CheckedChanged(sender, e);
		}
		#endregion

		#endregion

		#region 入力欄に初期値設定

		/// <summary>
		/// 前回入力値の取得
		/// </summary>
		public virtual void AcquireParameters()
		{
			// When no value is stored, All defaults to true and View to false.
			string name = "CmdPanel.Architecture.BeamPenetrationAreaCreatePanel.radioButtonAll";
			this.radioButtonAll.Checked = Parameters.GetBoolean(name, true);
			// Selection is not stored. It is always restored as the opposite of All.
			this.radioButtonSel.Checked = !this.radioButtonAll.Checked;

			name = "CmdPanel.Architecture.BeamPenetrationAreaCreatePanel.radioButtonView";
			// If View comes back true, the radio auto-check within the shared parent clears the
			// other two buttons.
			this.radioButtonView.Checked = Parameters.GetBoolean(name, false);
		}

		/// <summary>
		/// チェック状態のパラメータを保存する
		/// </summary>
		public virtual void UpdateParameters()
		{
			string name = "CmdPanel.Architecture.BeamPenetrationAreaCreatePanel.radioButtonAll";
			// Only All and View are written. AcquireParameters rebuilds Selection from All.
			Parameters.set_Boolean(name, this.radioButtonAll.Checked);

			name = "CmdPanel.Architecture.BeamPenetrationAreaCreatePanel.radioButtonView";
			Parameters.set_Boolean(name, this.radioButtonView.Checked);
		}
		#endregion

		#region メソッド

		/// <summary>
		/// Startボタンのイネーブル
		/// </summary>
		/// <param name="enable">enable</param>
		public void SetButtonEnable(bool enable)
		{
			// The state is only written when it changes, so repeated calls with the same value do
			// nothing.
			if (this.buttonStart.Enabled != enable)
			{
				this.buttonStart.Enabled = enable;
			}
		}
		#endregion

		#region コントロールイベント

		#region オプションドロップ関連

		private void DlgExternal_CheckedChanged(object sender, EventArgs e)
		{
			this.raise_External_CheckedChanged(this, e);
		}

		#endregion
		#endregion

		/// <summary>
		/// ボタン クリック
		/// </summary>
		private void buttonStart_Click(object sender, EventArgs e)
		{
			// Subscribers receive a null sender and null event args.
			this.raise_OnButtonStart_Click(null, null);
		}

		private void radioButton_CheckedChanged(object sender, EventArgs e)
		{
			// CheckedChanged fires for both the button losing the check and the one gaining it, so
			// each switch runs this twice. The second run sees the final state.
			SetButtonEnable(!this.IsSizeTypeSelected);

			raise_OnRadioButton_Changed(null, null);
		}

		/// <summary>
		/// オプションボタン クリック
		/// </summary>
		private void buttonOption_ButtonClick(object sender, EventArgs e)
		{
			// A new drop-down is created on every click and sized from its own default Size.
			var dropDownTubaSize = new BeamPenetrationAreaCreateDlg();
			var dropDownSize = dropDownTubaSize.Size;
			// The button bounds are converted to screen coordinates, so the drop-down is placed
			// next to the button on screen.
			var dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(this.buttonOption.Bounds), dropDownSize);
			dropDownTubaSize.Bounds = dropDownBounds;
			// Check changes in the drop-down are re-raised with this panel as the sender.
			dropDownTubaSize.External_CheckedChanged += new EventHandler(this.DlgExternal_CheckedChanged);

			dropDownTubaSize.Show(this);
		}
	}
}
