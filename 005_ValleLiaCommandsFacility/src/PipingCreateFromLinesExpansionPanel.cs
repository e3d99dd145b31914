/*
 * Settings panel for a command that builds piping from lines. It offers an expansion switch, two
 * length boxes with a paper or real unit choice, mask and get-from-drawing checkboxes, and three
 * alignment buttons of which only one is selected at a time. AcquireParameters loads the controls
 * from the application parameter store and UpdateParameters writes them back. The two lengths are
 * kept under separate paper and real keys, so switching the radio button reloads them. User edits
 * reach the host through ExpansionChanged, AlignmentChanged and GetDrawingChanged, while two flags
 * stop handlers from reacting to the panel's own updates.
 */
using System;
using System.Windows.Forms;

using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 打ち合わせ配管図作成コマンド用パネル
	/// </summary>
	public class PipingCreateFromLinesExpansionPanel : UserControl,ICommandChildPanel
	{
		private CheckBox expansionCheckBox;
		private HelpIcon helpIcon1;
		private CheckBox getLayerFromdrawingCheckBox;
		private HelpIcon helpIcon2;
		private Label alignmentLabel;
		private CheckBox getSizeFromdrawingCheckBox;
		/// <summary>
		/// Shows the interval in whichever unit the paper/real radio pair selects, so its number
		/// alone does not say which unit it is in.
		/// </summary>
		private ValueBox expandedLntervalVaiueBox;
		private ValueBox minLangthValueBox;
		private RadioButton realRdioButton;
		private RadioButton paperRadioButton;
		private CheckBox maskLayerCheckBox;
		private CheckBox maskPenColorCheckBox;
		private Label maskLabel;
		private FlatButton buttonAlignmentRight;
		private FlatButton buttonAlignmentCenter;
		private FlatButton buttonAlignmentLeft;
		private Label label1;
		private Label label2;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components;

		private int materialMode;

		/// <summary>
		/// True while the panel fills its own controls; the radio and value-box handlers test it
		/// and do nothing, so loading neither writes values back nor raises events from those
		/// handlers.
		/// </summary>
		bool isAcquireParameter;
		/// <summary>
		/// Set while one alignment handler clears the other two buttons, so any click handler
		/// reached during that reset returns at once.
		/// </summary>
		bool isAlignmentButtonClick;
		/// <summary>
		/// Set by MinLangthValueBox_ValueChanged when the box differs from the value last stored;
		/// MinLangthValueBox_ValueEditEnd reads it to raise ExpansionChanged once per edit, then
		/// clears it.
		/// </summary>
		bool changeMinLangth;
		bool changeExpandedLnterval;

		/// <summary>
		/// 打ち合わせ配管図作成コマンドパネルのコンストラクタ
		/// </summary>
		/// <param name="materialmode">作図モード</param>
		public PipingCreateFromLinesExpansionPanel(int materialmode)
		{
			// If building the controls throws, Dispose releases what was already created before
			// the exception is rethrown.
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				Text = "拡張設定";
				materialMode = materialmode;
				isAcquireParameter = false;
				isAlignmentButtonClick = false;
				changeMinLangth = false;
				changeExpandedLnterval = false;
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The designer container is released only on an explicit Dispose, not from a
			// finalizer; the base call always runs.
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region コンポーネント デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PipingCreateFromLinesExpansionPanel));
			this.expansionCheckBox = new System.Windows.Forms.CheckBox();
			this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
			this.getLayerFromdrawingCheckBox = new System.Windows.Forms.CheckBox();
			this.helpIcon2 = new ValleLia.Forms.Controls.HelpIcon();
			this.alignmentLabel = new System.Windows.Forms.Label();
			this.getSizeFromdrawingCheckBox = new System.Windows.Forms.CheckBox();
			this.expandedLntervalVaiueBox = new ValleLia.Forms.Controls.ValueBox();
			this.minLangthValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.realRdioButton = new System.Windows.Forms.RadioButton();
			this.paperRadioButton = new System.Windows.Forms.RadioButton();
			this.maskLayerCheckBox = new System.Windows.Forms.CheckBox();
			this.maskPenColorCheckBox = new System.Windows.Forms.CheckBox();
			this.maskLabel = new System.Windows.Forms.Label();
			this.buttonAlignmentRight = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignmentCenter = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignmentLeft = new ValleLia.Forms.Controls.FlatButton();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// expansionCheckBox
			// 
			resources.ApplyResources(this.expansionCheckBox, "expansionCheckBox");
			this.expansionCheckBox.Name = "expansionCheckBox";
			this.expansionCheckBox.UseVisualStyleBackColor = true;
			this.expansionCheckBox.CheckedChanged += new System.EventHandler(this.ExpansionCheckBox_CheckedChanged);
			// 
			// helpIcon1
			// 
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "PipingCreateFromLinesExpansionPanel_GetLayer";
			// 
			// getLayerFromdrawingCheckBox
			// 
			resources.ApplyResources(this.getLayerFromdrawingCheckBox, "getLayerFromdrawingCheckBox");
			this.getLayerFromdrawingCheckBox.Name = "getLayerFromdrawingCheckBox";
			this.getLayerFromdrawingCheckBox.UseVisualStyleBackColor = true;
			this.getLayerFromdrawingCheckBox.CheckedChanged += new System.EventHandler(this.GetLayerFromdrawingCheckBox_CheckedChanged);
			// 
			// helpIcon2
			// 
			resources.ApplyResources(this.helpIcon2, "helpIcon2");
			this.helpIcon2.Name = "helpIcon2";
			this.helpIcon2.PageName = "PipingCreateFromLinesExpansionPanel_GetSize";
			// 
			// alignmentLabel
			// 
			resources.ApplyResources(this.alignmentLabel, "alignmentLabel");
			this.alignmentLabel.Name = "alignmentLabel";
			// 
			// getSizeFromdrawingCheckBox
			// 
			resources.ApplyResources(this.getSizeFromdrawingCheckBox, "getSizeFromdrawingCheckBox");
			this.getSizeFromdrawingCheckBox.Name = "getSizeFromdrawingCheckBox";
			this.getSizeFromdrawingCheckBox.UseVisualStyleBackColor = true;
			this.getSizeFromdrawingCheckBox.CheckedChanged += new System.EventHandler(this.GetSizeFromdrawingCheckBox_CheckedChanged);
			// 
			// expandedLntervalVaiueBox
			// 
			resources.ApplyResources(this.expandedLntervalVaiueBox, "expandedLntervalVaiueBox");
			this.expandedLntervalVaiueBox.DropDownMaximumHeight = 350;
			this.expandedLntervalVaiueBox.Name = "expandedLntervalVaiueBox";
			this.expandedLntervalVaiueBox.ValueType = ValleLia.Forms.Controls.ValueType.LengthVertical;
			this.expandedLntervalVaiueBox.ValueEditEnd += new System.EventHandler(this.ExpandedLntervalVaiueBox_ValueEditEnd);
			this.expandedLntervalVaiueBox.ValueChanged += new System.EventHandler(this.ExpandedLntervalVaiueBox_ValueChanged);
			// 
			// minLangthValueBox
			// 
			resources.ApplyResources(this.minLangthValueBox, "minLangthValueBox");
			this.minLangthValueBox.DropDownMaximumHeight = 350;
			this.minLangthValueBox.Name = "minLangthValueBox";
			this.minLangthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.LengthVertical;
			this.minLangthValueBox.ValueEditEnd += new System.EventHandler(this.MinLangthValueBox_ValueEditEnd);
			this.minLangthValueBox.ValueChanged += new System.EventHandler(this.MinLangthValueBox_ValueChanged);
			// 
			// realRdioButton
			// 
			resources.ApplyResources(this.realRdioButton, "realRdioButton");
			this.realRdioButton.Checked = true;
			this.realRdioButton.Name = "realRdioButton";
			this.realRdioButton.TabStop = true;
			this.realRdioButton.UseVisualStyleBackColor = true;
			this.realRdioButton.CheckedChanged += new System.EventHandler(this.RealRdioButton_CheckedChanged);
			// 
			// paperRadioButton
			// 
			resources.ApplyResources(this.paperRadioButton, "paperRadioButton");
			this.paperRadioButton.Name = "paperRadioButton";
			this.paperRadioButton.UseVisualStyleBackColor = true;
			this.paperRadioButton.CheckedChanged += new System.EventHandler(this.PaperRadioButton_CheckedChanged);
			// 
			// maskLayerCheckBox
			// 
			resources.ApplyResources(this.maskLayerCheckBox, "maskLayerCheckBox");
			this.maskLayerCheckBox.Name = "maskLayerCheckBox";
			this.maskLayerCheckBox.UseVisualStyleBackColor = true;
			this.maskLayerCheckBox.CheckedChanged += new System.EventHandler(this.MaskLayerCheckBox_CheckedChanged);
			// 
			// maskPenColorCheckBox
			// 
			resources.ApplyResources(this.maskPenColorCheckBox, "maskPenColorCheckBox");
			this.maskPenColorCheckBox.Name = "maskPenColorCheckBox";
			this.maskPenColorCheckBox.UseVisualStyleBackColor = true;
			this.maskPenColorCheckBox.CheckedChanged += new System.EventHandler(this.MaskPenColorCheckBox_CheckedChanged);
			// 
			// maskLabel
			// 
			resources.ApplyResources(this.maskLabel, "maskLabel");
			this.maskLabel.Name = "maskLabel";
			// 
			// buttonAlignmentRight
			// 
			resources.ApplyResources(this.buttonAlignmentRight, "buttonAlignmentRight");
			this.buttonAlignmentRight.ButtonImageKey = "SteelAlignRight";
			this.buttonAlignmentRight.Name = "buttonAlignmentRight";
			this.buttonAlignmentRight.ShowImage = true;
			this.buttonAlignmentRight.ShowText = false;
			this.buttonAlignmentRight.ButtonClick += new System.EventHandler(this.ButtonAlignmentRight_ButtonClick);
			// 
			// buttonAlignmentCenter
			// 
			resources.ApplyResources(this.buttonAlignmentCenter, "buttonAlignmentCenter");
			this.buttonAlignmentCenter.ButtonImageKey = "SteelAlignCenter";
			this.buttonAlignmentCenter.Name = "buttonAlignmentCenter";
			this.buttonAlignmentCenter.ShowImage = true;
			this.buttonAlignmentCenter.ShowText = false;
			this.buttonAlignmentCenter.ButtonClick += new System.EventHandler(this.ButtonAlignmentCenter_ButtonClick);
			// 
			// buttonAlignmentLeft
			// 
			resources.ApplyResources(this.buttonAlignmentLeft, "buttonAlignmentLeft");
			this.buttonAlignmentLeft.ButtonImageKey = "SteelAlignLeft";
			this.buttonAlignmentLeft.Name = "buttonAlignmentLeft";
			this.buttonAlignmentLeft.ShowImage = true;
			this.buttonAlignmentLeft.ShowText = false;
			this.buttonAlignmentLeft.ButtonClick += new System.EventHandler(this.ButtonAlignmentLeft_ButtonClick);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label2.Name = "label2";
			// 
			// PipingCreateFromLinesExpansionPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonAlignmentRight);
			this.Controls.Add(this.buttonAlignmentCenter);
			this.Controls.Add(this.buttonAlignmentLeft);
			this.Controls.Add(this.maskLabel);
			this.Controls.Add(this.maskPenColorCheckBox);
			this.Controls.Add(this.maskLayerCheckBox);
			this.Controls.Add(this.paperRadioButton);
			this.Controls.Add(this.realRdioButton);
			this.Controls.Add(this.minLangthValueBox);
			this.Controls.Add(this.expandedLntervalVaiueBox);
			this.Controls.Add(this.getSizeFromdrawingCheckBox);
			this.Controls.Add(this.alignmentLabel);
			this.Controls.Add(this.helpIcon2);
			this.Controls.Add(this.getLayerFromdrawingCheckBox);
			this.Controls.Add(this.helpIcon1);
			this.Controls.Add(this.expansionCheckBox);
			this.Name = "PipingCreateFromLinesExpansionPanel";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// 拡張表示変更のイベント
		/// </summary>
		public event EventHandler ExpansionChanged;

		/// <summary>
		/// 拡張表示変更のイベント
		/// </summary>
		protected void raise_ExpansionChanged(object value0, System.EventArgs value1)
		{
			// With no subscribers the delegate is null, so raising the event then does nothing.
			if (ExpansionChanged != null)
			{
				ExpansionChanged(value0, value1);
			}
		}

		/// <summary>
		/// 配置変更のイベント
		/// </summary>
		public event EventHandler AlignmentChanged;

		/// <summary>
		/// 配置変更のイベント
		/// </summary>
		protected void raise_AlignmentChanged(object value0, System.EventArgs value1)
		{
			if (AlignmentChanged != null)
			{
				AlignmentChanged(value0, value1);
			}
		}

		/// <summary>
		/// 図面から取得の変更イベント
		/// </summary>
		public event EventHandler GetDrawingChanged;

		/// <summary>
		/// 図面から取得の変更イベント
		/// </summary>
		protected void raise_GetDrawingChanged(object value0, System.EventArgs value1)
		{
			if (GetDrawingChanged != null)
			{
				GetDrawingChanged(value0, value1);
			}
		}

		/// <summary>
		/// 拡張表示の取得
		/// </summary>
		public bool IsExpansion
		{
			get => expansionCheckBox.Checked;
			// Setting a different value fires ExpansionCheckBox_CheckedChanged, which updates
			// enabled states and raises ExpansionChanged.
			set { expansionCheckBox.Checked = value; }
		}

		/// <summary>
		/// 紙上設定距離の得
		/// </summary>
		public bool IsPaperValue
		{
			// The two radio buttons share this panel, so checking one unchecks the other. Outside
			// loading, checking paper reloads both lengths from the paper keys.
			get => paperRadioButton.Checked;
			set { paperRadioButton.Checked = value; }
		}

		/// <summary>
		/// 実寸設定距離の得
		/// </summary>
		public bool IsRealValue
		{
			get => realRdioButton.Checked;
			set { realRdioButton.Checked = value; }
		}

		/// <summary>
		/// 拡張配置間隔の取得
		/// </summary>
		public double ExpandedLnterval
		{
			// Setting this fires the box's ValueChanged handler, which stores the value under the
			// key for the current unit mode.
			get => expandedLntervalVaiueBox.ValueDouble;
			set { expandedLntervalVaiueBox.ValueDouble = value; }
		}

		/// <summary>
		/// 短縮する長さの取得
		/// </summary>
		public double MinLangth
		{
			get => (double) this.minLangthValueBox.ValueDouble;
			set { this.minLangthValueBox.ValueDouble = value; }
		}

		/// <summary>
		/// レイヤでマスクするの取得
		/// </summary>
		public bool MaskLayer
		{
			get => maskLayerCheckBox.Checked;
			set { maskLayerCheckBox.Checked = value; }
		}

		/// <summary>
		/// 線色でマスクするの取得
		/// </summary>
		public bool MaskPenColor
		{
			get => maskPenColorCheckBox.Checked;
			set { maskPenColorCheckBox.Checked = value; }
		}

		/// <summary>
		/// 配置中央を取得
		/// </summary>
		public bool IsAlignmentCenter
		{
			// Read-only; the selection changes only through the alignment button handlers or the
			// FromContextPanel methods.
			get => buttonAlignmentCenter.Checked;
		}

		/// <summary>
		/// 配置左を取得
		/// </summary>
		public bool IsAlignmentLeft
		{
			get => buttonAlignmentLeft.Checked;
		}

		/// <summary>
		/// 配置右を取得
		/// </summary>
		public bool IsAlignmentRight
		{
			get => buttonAlignmentRight.Checked;
		}

		/// <summary>
		/// 図面のレイヤを取るの取得
		/// </summary>
		public bool IsDrawingLayer
		{
			get => getLayerFromdrawingCheckBox.Checked;
			set { getLayerFromdrawingCheckBox.Checked = value; }
		}

		/// <summary>
		/// 図面の線色を取るの取得
		/// </summary>
		public bool IsDrawingPenColor
		{
			get => getSizeFromdrawingCheckBox.Checked;
			set { getSizeFromdrawingCheckBox.Checked = value; }
		}

		/// <summary>
		/// パラメータを取得する
		/// </summary>
		public virtual void AcquireParameters()
		{
			// An empty suffix is appended to every key, so the keys used are the base names.
			String strPlan = "";
			isAcquireParameter = true;
			// The checkbox handlers do not test isAcquireParameter, so loading a changed value
			// here still raises ExpansionChanged or GetDrawingChanged.
			expansionCheckBox.Checked = ValleLia.Application.Parameters.GetBoolean(
				"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.ExpansionCheckBox" + strPlan, false);
			getLayerFromdrawingCheckBox.Checked = ValleLia.Application.Parameters.GetBoolean(
				"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.GetLayerFromdrawingCheckBox" + strPlan, false);
			getSizeFromdrawingCheckBox.Checked = ValleLia.Application.Parameters.GetBoolean(
				"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.GetSizeFromdrawingCheckBox" + strPlan, false);
			// With nothing stored, real defaults to false and the paper branch below selects paper
			// mode.
			realRdioButton.Checked = ValleLia.Application.Parameters.GetBoolean(
				"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.RealRdioButton" + strPlan, false);
			// Both buttons are set while the flag is still on, so neither radio handler reloads
			// the lengths halfway through the load.
			if (realRdioButton.Checked)
				paperRadioButton.Checked = false;
			else
				paperRadioButton.Checked = true;
			maskLayerCheckBox.Checked = ValleLia.Application.Parameters.GetBoolean(
				"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.MaskLayerCheckBox" + strPlan, true);
			maskPenColorCheckBox.Checked = ValleLia.Application.Parameters.GetBoolean(
				"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.MaskpenColorCheckBox" + strPlan, true);
			// Alignment is not read from the store; center is chosen on every load.
			buttonAlignmentCenter.Checked = true;
			isAcquireParameter = false;
			// CheckedChanged fires only when the value actually changes, so enabled states are
			// synced here explicitly.
			EnabledExpansionCheckBox();
			// Lengths are loaded last because the keys they come from depend on the unit mode
			// chosen above.
			PaperOrRealAcquireParameters(strPlan);
		}

		/// <summary>
		/// パラメータを更新する
		/// </summary>
		public virtual void UpdateParameters()
		{
			String strPlan = "";

			ValleLia.Application.Parameters.set_Boolean(
				"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.ExpansionCheckBox" + strPlan, expansionCheckBox.Checked);
			ValleLia.Application.Parameters.set_Boolean(
				"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.GetLayerFromdrawingCheckBox" + strPlan, getLayerFromdrawingCheckBox.Checked);
			ValleLia.Application.Parameters.set_Boolean(
				"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.GetSizeFromdrawingCheckBox" + strPlan, getSizeFromdrawingCheckBox.Checked);
			ValleLia.Application.Parameters.set_Boolean(
				"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.RealRdioButton" + strPlan, realRdioButton.Checked);
			ValleLia.Application.Parameters.set_Boolean(
				"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.MaskLayerCheckBox" + strPlan, maskLayerCheckBox.Checked);
			ValleLia.Application.Parameters.set_Boolean(
				"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.MaskpenColorCheckBox" + strPlan, maskPenColorCheckBox.Checked);
			// Only the current mode's lengths are written; the other mode's keys keep what they
			// last held.
			PaperOrRealUpdateParameters(strPlan);
		}

		/// <summary>
		/// Calls the click handler with a null sender and arguments, which are passed on to
		/// AlignmentChanged subscribers as they are.
		/// </summary>
		public void ClickAlignmentCenterFromContextPanel()
		{
			ButtonAlignmentCenter_ButtonClick(null, null);
		}

		public void ClickAlignmentLeftFromContextPanel()
		{
			ButtonAlignmentLeft_ButtonClick(null, null);
		}

		public void ClickAlignmentRightFromContextPanel()
		{
			ButtonAlignmentRight_ButtonClick(null, null);
		}

		/// <summary>
		/// Raises ExpansionChanged only if an earlier ValueChanged set changeMinLangth.
		/// </summary>
		public void ValueEditEndMinLangthValueBoxFromContextPanel()
		{
			MinLangthValueBox_ValueEditEnd(null,null);
		}

		public void ValueEditEndExpandedLntervalVaiueBoxFromContextPanel()
		{
			ExpandedLntervalVaiueBox_ValueEditEnd(null, null);
		}

		/// <summary>
		///  実寸の拡張配置間隔のパラメータを取得する
		/// </summary>
		/// <param name="strPlan">付加記載</param>
		double GetRealExpandedLntervalParameters(String strPlan)
		{
			double dLnterval;
			// Real-size keys default to 500.0, against 5.0 for the paper keys.
			dLnterval = ValleLia.Application.Parameters.GetDouble(
				"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.ExpandedLntervalVaiueBox" + strPlan, 500.0);
			return dLnterval;
		}

		/// <summary>
		///  実寸の拡張配置間隔のパラメータを取得する
		/// </summary>
		public double GetRealExpandedLntervalParameters()
		{
			// Lets callers read the stored real interval even while the panel shows paper values.
			String strPlan = "";
			return GetRealExpandedLntervalParameters(strPlan);
		}

		/// <summary>
		///  実寸の短縮する長さのパラメータを取得する
		/// </summary>
		/// <param name="strPlan">付加記載</param>
		double GetRealMinLangthParameters(String strPlan)
		{
			double dMinLangth;
			dMinLangth = ValleLia.Application.Parameters.GetDouble(
				"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.MinLangthValueBox" + strPlan, 500.0);
			return dMinLangth;
		}

		/// <summary>
		///  実寸の短縮する長さのパラメータを取得する
		/// </summary>
		public double GetRealMinLangthParameters()
		{
			String strPlan = "";
			return GetRealMinLangthParameters(strPlan);
		}

		/// <summary>
		/// 紙上値で実寸値のパラメータを取得する
		/// </summary>
		/// <param name="strPlan">付加記載</param>
		void PaperOrRealAcquireParameters(String strPlan)
		{
			// Keeps the ValueChanged handlers from comparing and writing back while the boxes are
			// filled.
			isAcquireParameter = true;
			// 紙上値で取得
			if (IsPaperValue)
			{
				//目標長さ
				expandedLntervalVaiueBox.ValueDouble = ValleLia.Application.Parameters.GetDouble(
					"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.ExpandedLntervalVaiueBox.Paper" + strPlan, 5.0);
				//短縮量
				minLangthValueBox.ValueDouble = ValleLia.Application.Parameters.GetDouble(
					"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.MinLangthValueBox.Paper" + strPlan, 5.0);
			}
			else
			{
				// Real mode reads the same keys as the public getters, with the same 500.0
				// default.
				expandedLntervalVaiueBox.ValueDouble = GetRealExpandedLntervalParameters(strPlan);
				minLangthValueBox.ValueDouble = GetRealMinLangthParameters(strPlan);
			}
			// Cleared here, so a caller that set the flag before calling this finds it cleared
			// afterwards.
			isAcquireParameter = false;
		}

		/// <summary>
		/// 紙上値で実寸値のパラメータを更新する
		/// </summary>
		void PaperOrRealUpdateParameters(String strPlan)
		{
			//紙上値
			if (IsPaperValue)
			{
				// For example, in paper mode an interval of 5.0 goes under the key ending in
				// ExpandedLntervalVaiueBox.Paper, leaving the real key as it was.
				ValleLia.Application.Parameters.set_Double(
					"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.ExpandedLntervalVaiueBox.Paper" + strPlan, expandedLntervalVaiueBox.ValueDouble);
				ValleLia.Application.Parameters.set_Double(
					"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.MinLangthValueBox.Paper" + strPlan, minLangthValueBox.ValueDouble);
			}
			//実寸値
			else
			{
				ValleLia.Application.Parameters.set_Double(
					"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.ExpandedLntervalVaiueBox" + strPlan, expandedLntervalVaiueBox.ValueDouble);
				ValleLia.Application.Parameters.set_Double(
					"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.MinLangthValueBox" + strPlan, minLangthValueBox.ValueDouble);
			}
		}

		/// <summary>
		/// 拡張表示のチェックボックスの制御
		/// </summary>
		void EnabledExpansionCheckBox()
		{
			// All the expansion settings follow the expansion checkbox; the alignment buttons and
			// get-from-drawing checkboxes stay enabled either way.
			expandedLntervalVaiueBox.Enabled = expansionCheckBox.Checked;
			minLangthValueBox.Enabled = expansionCheckBox.Checked;
			realRdioButton.Enabled = expansionCheckBox.Checked;
			paperRadioButton.Enabled = expansionCheckBox.Checked;
			maskLabel.Enabled = expansionCheckBox.Checked;
			maskLayerCheckBox.Enabled = expansionCheckBox.Checked;
			maskPenColorCheckBox.Enabled = expansionCheckBox.Checked;
		}

		/// <summary>
		/// 拡張表示のチェックボックスの変更イベント
		/// </summary>
		private void ExpansionCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Enabled states are updated before subscribers are told.
			EnabledExpansionCheckBox();
			raise_ExpansionChanged(sender,e);
		}

		/// <summary>
		/// 紙上ボタンの変更イベント
		/// </summary>
		private void PaperRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// A switch fires this handler and RealRdioButton_CheckedChanged, once for the button
			// losing its check and once for the one gaining it. The Checked test lets only the new
			// selection reload, so each switch reloads and notifies once.
			if (!isAcquireParameter)
			{
				if (paperRadioButton.Checked)
				{
					// Values shown in the old mode are already stored, because each ValueChanged
					// writes at once, so only the new mode's values are read.
					PaperOrRealAcquireParameters("");
					raise_ExpansionChanged(sender, e);
				}
			}
		}

		/// <summary>
		/// 実寸ボタンの変更イベント
		/// </summary>
		private void RealRdioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// Mirrors PaperRadioButton_CheckedChanged for a switch to real mode.
			if (!isAcquireParameter)
			{
				if (realRdioButton.Checked)
				{
					PaperOrRealAcquireParameters("");
					raise_ExpansionChanged(sender, e);
				}
			}
		}

		/// <summary>
		/// 短縮する距離のボックスの値変更イベント
		/// </summary>
		private void MinLangthValueBox_ValueChanged(object sender, System.EventArgs e)
		{
			if (!isAcquireParameter)
			{
				double minLangth;
				// Compares against the stored value for the current mode, with the same defaults
				// as loading. Example: real mode, nothing stored, box set to 600 gives 600 != 500,
				// so the flag is set.
				if (IsPaperValue)
					minLangth = ValleLia.Application.Parameters.GetDouble(
						"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.MinLangthValueBox.Paper", 5.0);
				else
					minLangth = ValleLia.Application.Parameters.GetDouble(
						"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.MinLangthValueBox", 500.0);
				if(minLangthValueBox.ValueDouble != minLangth)
					changeMinLangth = true;
				else
					changeMinLangth = false;
				// Every change is stored at once, so the next comparison is made against this
				// value.
				PaperOrRealUpdateParameters("");
			}
			return;
		}

		/// <summary>
		/// 短縮する距離のボックスの値確定変更イベント
		/// </summary>
		private void MinLangthValueBox_ValueEditEnd(object sender, System.EventArgs e)
		{
			if (!isAcquireParameter)
			{
				// An edit that ends on the stored value, or that made no change, raises nothing.
				if(changeMinLangth)
					raise_ExpansionChanged(sender, e);
				changeMinLangth = false;
			}
			return;
		}

		/// <summary>
		/// 拡張配置間隔のボックスの値変更イベント
		/// </summary>
		private void ExpandedLntervalVaiueBox_ValueChanged(object sender, System.EventArgs e)
		{
			if (!isAcquireParameter)
			{
				double expandedLnterval;
				// Same compare-then-store pattern as MinLangthValueBox_ValueChanged, applied to
				// the interval keys.
				if (IsPaperValue)
					expandedLnterval = ValleLia.Application.Parameters.GetDouble(
						"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.ExpandedLntervalVaiueBox.Paper", 5.0);
				else
					expandedLnterval = ValleLia.Application.Parameters.GetDouble(
						"CmdPanel.Facility.PipingCreateFromLinesExpansionPanel.ExpandedLntervalVaiueBox", 500.0);
				if (expandedLntervalVaiueBox.ValueDouble != expandedLnterval)
					changeExpandedLnterval = true;
				else
					changeExpandedLnterval = false;
				PaperOrRealUpdateParameters("");
			}
			return;
		}

		/// <summary>
		/// 拡張配置間隔のボックスの値確定変更イベント
		/// </summary>
		private void ExpandedLntervalVaiueBox_ValueEditEnd(object sender, System.EventArgs e)
		{
			if (!isAcquireParameter)
			{
				// Raises ExpansionChanged once per finished edit, and only if ValueChanged
				// recorded a difference.
				if (changeExpandedLnterval)
					raise_ExpansionChanged(sender, e);
				changeExpandedLnterval = false;
			}
			return;
		}

		/// <summary>
		/// レイヤマスクチェックの変更イベント
		/// </summary>
		private void MaskLayerCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Raised unconditionally, so a change made during AcquireParameters is reported as
			// well.
			raise_ExpansionChanged(sender, e);
		}

		/// <summary>
		/// 線色マスクチェックの変更イベント
		/// </summary>
		private void MaskPenColorCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			raise_ExpansionChanged(sender, e);
		}

		/// <summary>
		/// 配置中央ボタンのクリックイベント
		/// </summary>
		private void ButtonAlignmentCenter_ButtonClick(object sender, System.EventArgs e)
		{
			// Returns at once while another alignment handler is clearing the buttons.
			if (!isAlignmentButtonClick)
			{
				// Clicking the button already selected does nothing, so AlignmentChanged is not
				// raised.
				if (!buttonAlignmentCenter.Checked)
				{
					buttonAlignmentCenter.Checked = !buttonAlignmentCenter.Checked;
					// The guard goes up only after this button is checked, covering the updates to
					// the other two.
					isAlignmentButtonClick = true;
					// Derived from center's new state (true), so left and right both become false,
					// leaving exactly one selected.
					buttonAlignmentLeft.Checked = !buttonAlignmentCenter.Checked;
					buttonAlignmentRight.Checked = !buttonAlignmentCenter.Checked;
					isAlignmentButtonClick = false;
					// Raised once, after all three buttons hold their final states.
					raise_AlignmentChanged(sender, e);
				}
			}
		}

		/// <summary>
		/// 配置左ボタンのクリックイベント
		/// </summary>
		private void ButtonAlignmentLeft_ButtonClick(object sender, System.EventArgs e)
		{
			if (!isAlignmentButtonClick)
			{
				// Same pattern as the center button: ignore a repeat click, check left, then clear
				// center and right under the guard.
				if (!buttonAlignmentLeft.Checked)
				{
					buttonAlignmentLeft.Checked = !buttonAlignmentLeft.Checked;
					isAlignmentButtonClick = true;
					buttonAlignmentCenter.Checked = !buttonAlignmentLeft.Checked;
					buttonAlignmentRight.Checked = !buttonAlignmentLeft.Checked;
					isAlignmentButtonClick = false;
					raise_AlignmentChanged(sender, e);
				}
			}
		}

		/// <summary>
		/// 配置右ボタンのクリックイベント
		/// </summary>
		private void ButtonAlignmentRight_ButtonClick(object sender, System.EventArgs e)
		{
			if (!isAlignmentButtonClick)
			{
				// Same pattern for right: check it, then clear center and left while
				// isAlignmentButtonClick is set.
				if (!buttonAlignmentRight.Checked)
				{
					buttonAlignmentRight.Checked = !buttonAlignmentRight.Checked;
					isAlignmentButtonClick = true;
					buttonAlignmentCenter.Checked = !buttonAlignmentRight.Checked;
					buttonAlignmentLeft.Checked = !buttonAlignmentRight.Checked;
					isAlignmentButtonClick = false;
					raise_AlignmentChanged(sender, e);
				}
			}
		}

		/// <summary>
		/// 図面のレイヤを取るチェックボックスの変更イベント
		/// </summary>
		private void GetLayerFromdrawingCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Both get-from-drawing checkboxes raise the same event; subscribers can tell them
			// apart only by sender.
			raise_GetDrawingChanged(sender, e);
		}

		/// <summary>
		/// 図面の線色を取るチェックボックスの変更イベント
		/// </summary>
		private void GetSizeFromdrawingCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			raise_GetDrawingChanged(sender, e);
		}
	}
}
