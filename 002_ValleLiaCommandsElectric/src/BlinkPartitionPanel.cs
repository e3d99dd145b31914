/*
 * Provides a WinForms panel for editing a blink partition label. A type drop-down chooses which
 * string list from the supplied dictionary fills the partition combo box. Partition text changes
 * raise ParamChanged only when the text differs from the last one reported, and isStopEvent mutes
 * that during programmatic updates. Plus, minus and dropper clicks are only forwarded as events
 * with this panel as sender, so subscribers do the counting. AcquireParameters and
 * UpdateParameters load and save the panel state through Parameters keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using Forms = System.Windows.Forms;

using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// BlinkPartitionPanel の概要の説明です。
	/// </summary>
	public class BlinkPartitionPanel : UserControl, ICommandChildPanel
	{
		private ComboBoxWithHeadline comboBoxWithHeadlineBlinkPartition;
		private Button buttonPlus;
		private System.Windows.Forms.Button buttonMinus;
		private CheckBox checkBoxTemporaryIndication;
		private CheckBox checkBoxAutoCountUp;
		private ComboBoxWithHeadline comboBoxWithHeadlineSettingType;
		private ValleLia.Forms.Controls.FlatButton spuitButton;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// Last partition text reported through ParamChanged, so repeated TextChanged calls with
		/// the same text raise nothing.
		/// </summary>
		private String prevPartition;
		/// <summary>
		/// Last type index for which the partition list was refilled.
		/// </summary>
		private int prevTypeIndex;

		/// <summary>
		/// Maps a setting type index (0 to 6, matching the items added in the constructor) to its
		/// candidate partition strings.
		/// </summary>
		Dictionary<int,List<string>> partitionList;

		public event EventHandler ParamChanged;
		public event EventHandler CountUpClick;
		public event EventHandler CountDownClick;
		public event EventHandler SpuitButtonClick;

		/// <summary>
		/// While true, partition text changes are not reported and prevPartition is left as it was.
		/// </summary>
		bool isStopEvent = false;

		public BlinkPartitionPanel(Dictionary<int,List<string>> blinkPartitionList)
		{
			InitializeComponent();

			DpiHelper.SetupDefaultFont(this);
			this.Text = "Setting";

			// アイテム登録ターゲット
			comboBoxWithHeadlineSettingType.Items.Add ("イロハ");
			comboBoxWithHeadlineSettingType.Items.Add ("アイウ");
			comboBoxWithHeadlineSettingType.Items.Add ("いろは");
			comboBoxWithHeadlineSettingType.Items.Add ("あいう");
			comboBoxWithHeadlineSettingType.Items.Add ("ＡＢＣ");
			comboBoxWithHeadlineSettingType.Items.Add ("ａｂｃ");
			comboBoxWithHeadlineSettingType.Items.Add ("１２３");
			
			// Starting at -1 means the first real selection always differs and refills the
			// partition list.
			prevTypeIndex = -1;
			prevPartition = "";

			// Stores the caller's dictionary itself, so later changes the caller makes to it show
			// up in SetComboBox.
			partitionList = blinkPartitionList;

			ValleLia.Application.ToolTip.Set(spuitButton, "BlinkPartitionPanel.SpuitButton");
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			try
			{
				if (disposing && components != null)
				{
					components.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BlinkPartitionPanel));
			this.comboBoxWithHeadlineBlinkPartition = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.buttonPlus = new System.Windows.Forms.Button();
			this.buttonMinus = new System.Windows.Forms.Button();
			this.checkBoxTemporaryIndication = new System.Windows.Forms.CheckBox();
			this.checkBoxAutoCountUp = new System.Windows.Forms.CheckBox();
			this.comboBoxWithHeadlineSettingType = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.spuitButton = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// comboBoxWithHeadlineBlinkPartition
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineBlinkPartition, "comboBoxWithHeadlineBlinkPartition");
			this.comboBoxWithHeadlineBlinkPartition.Name = "comboBoxWithHeadlineBlinkPartition";
			this.comboBoxWithHeadlineBlinkPartition.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadlineBlinkPartition.TextChanged += new System.EventHandler(this.ComboBoxWithHeadlineBlinkPartition_TextChanged);
			// 
			// buttonPlus
			// 
			resources.ApplyResources(this.buttonPlus, "buttonPlus");
			this.buttonPlus.Name = "buttonPlus";
			this.buttonPlus.Click += new System.EventHandler(this.ButtonPlus_Click);
			// 
			// buttonMinus
			// 
			resources.ApplyResources(this.buttonMinus, "buttonMinus");
			this.buttonMinus.Name = "buttonMinus";
			this.buttonMinus.Click += new System.EventHandler(this.ButtonMinus_Click);
			// 
			// checkBoxTemporaryIndication
			// 
			resources.ApplyResources(this.checkBoxTemporaryIndication, "checkBoxTemporaryIndication");
			this.checkBoxTemporaryIndication.Name = "checkBoxTemporaryIndication";
			this.checkBoxTemporaryIndication.UseVisualStyleBackColor = true;
			// 
			// checkBoxAutoCountUp
			// 
			resources.ApplyResources(this.checkBoxAutoCountUp, "checkBoxAutoCountUp");
			this.checkBoxAutoCountUp.Name = "checkBoxAutoCountUp";
			this.checkBoxAutoCountUp.UseVisualStyleBackColor = true;
			// 
			// comboBoxWithHeadlineSettingType
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineSettingType, "comboBoxWithHeadlineSettingType");
			this.comboBoxWithHeadlineSettingType.Name = "comboBoxWithHeadlineSettingType";
			this.comboBoxWithHeadlineSettingType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxWithHeadlineSettingType.SelectedIndexChanged += new System.EventHandler(this.ComboBoxWithHeadlineSettingType_SelectedIndexChanged);
			// 
			// spuitButton
			// 
			resources.ApplyResources(this.spuitButton, "spuitButton");
			this.spuitButton.ButtonImageKey = "Dropper";
			this.spuitButton.FlatStyle = false;
			this.spuitButton.Name = "spuitButton";
			this.spuitButton.ShowImage = true;
			this.spuitButton.ButtonClick += new System.EventHandler(this.SpuitButton_ButtonClick);
			// 
			// BlinkPartitionPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.spuitButton);
			this.Controls.Add(this.comboBoxWithHeadlineSettingType);
			this.Controls.Add(this.checkBoxAutoCountUp);
			this.Controls.Add(this.checkBoxTemporaryIndication);
			this.Controls.Add(this.buttonMinus);
			this.Controls.Add(this.buttonPlus);
			this.Controls.Add(this.comboBoxWithHeadlineBlinkPartition);
			this.Name = "BlinkPartitionPanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Param Changed Event
		/// </summary>
		protected void OnParamChanged(object sender, EventArgs e)
		{
			if (ParamChanged != null)
			{
				// Event Invoke
				ParamChanged(sender, e);
			}
		}

		/// <summary>
		/// + ボタンクリックのイベント
		/// </summary>
		protected void OnPlusButtonClick(object sender, EventArgs e)
		{
			if (CountUpClick != null)
			{
				// イベント通知
				CountUpClick(this, e);
			}
		}

		/// <summary>
		/// - ボタンクリックのイベント
		/// </summary>
		protected void OnMinusButtonClick(object sender, EventArgs e)
		{
			if (CountDownClick != null)
			{
				// イベント通知
				CountDownClick(this, e);
			}
		}

		/// <summary>
		/// 表示文字列
		/// </summary>
		public string BlinkPartition
		{
			get{ return comboBoxWithHeadlineBlinkPartition.Text; }
			set{ comboBoxWithHeadlineBlinkPartition.Text = value; }
		}

		/// <summary>
		/// 一時的表示にする
		/// </summary>
		public bool IsNoPrint
		{
			get { return checkBoxTemporaryIndication.Checked; }
			set { checkBoxTemporaryIndication.Checked = value; }
		}

		/// <summary>
		/// 自動インクリメントする
		/// </summary>
		public bool IsAutoCountUp
		{
			get { return checkBoxAutoCountUp.Checked; }
			set { checkBoxAutoCountUp.Checked = value; }
		}

		/// <summary>
		/// 設定ボックスインデックス
		/// </summary>
		public int PartitionTypeIndex
		{
			get { return comboBoxWithHeadlineSettingType.SelectedIndex; }
			set
			{
				// Out-of-range values are ignored. With seven items, setting 7 or -1 leaves the
				// current selection unchanged.
				if (value >= 0 && comboBoxWithHeadlineSettingType.Items.Count > value)
				{
					comboBoxWithHeadlineSettingType.SelectedIndex = value;
				}
			}
		}

		public bool SpuitChecked
		{
			get
			{
				return spuitButton.Checked;
			}
			set
			{
				spuitButton.Checked = value;
				// While the dropper is checked, the combo boxes are read-only and plus/minus are
				// disabled, which blocks manual edits.
				comboBoxWithHeadlineBlinkPartition.ReadOnly = value;
				comboBoxWithHeadlineSettingType.ReadOnly = value;
				buttonPlus.Enabled = !value;
				buttonMinus.Enabled = !value;
			}
		}

		public virtual void AcquireParameters()
		{
			string tempstring = "１";

			// The default 6 selects the seventh item, "１２３".
			var nIndex = Parameters.GetInt32("CmdPanel.Electric.BlinkPartitionPanel.PartitionTypeIndex", 6);
			// Setting the type first matters because it fires SelectedIndexChanged, and
			// SetComboBox then selects item 0. The stored text on the next line overwrites that
			// choice.
			comboBoxWithHeadlineSettingType.SelectedIndex = nIndex;
			comboBoxWithHeadlineBlinkPartition.Text = Parameters.GetString("CmdPanel.Electric.BlinkPartitionPanel.BlinkPartition", tempstring);
			checkBoxTemporaryIndication.Checked = Parameters.GetBoolean("CmdPanel.Electric.BlinkPartitionPanel.IsNoPrint", true);
			checkBoxAutoCountUp.Checked = Parameters.GetBoolean("CmdPanel.Electric.BlinkPartitionPanel.IsAutoCountUp", true);

		}

		public virtual void UpdateParameters()
		{
			Parameters.set_Int32("CmdPanel.Electric.BlinkPartitionPanel.PartitionTypeIndex", PartitionTypeIndex);
			// Empty text is not saved, so the previously stored partition survives.
			if (String.IsNullOrEmpty(this.BlinkPartition) == false)
			{
				Parameters.set_String("CmdPanel.Electric.BlinkPartitionPanel.BlinkPartition", this.BlinkPartition);
			}
			Parameters.set_Boolean("CmdPanel.Electric.BlinkPartitionPanel.IsNoPrint", IsNoPrint);
			Parameters.set_Boolean("CmdPanel.Electric.BlinkPartitionPanel.IsAutoCountUp", IsAutoCountUp);
		}


		public void SetComboBox()
		{
			// Typeに応じて変わるリストの設定
			if( partitionList.ContainsKey(PartitionTypeIndex))
			{
				List<string> temp = partitionList[PartitionTypeIndex];
				comboBoxWithHeadlineBlinkPartition.Items.Clear();
				comboBoxWithHeadlineBlinkPartition.Items.AddRange(temp.ToArray());
				comboBoxWithHeadlineBlinkPartition.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// 表示から設定クラスを特定する
		/// </summary>
		/// <param name="partition">表示</param>
		public void SetPartitionTypeFromBlinkPartition(String partition)
		{
			isStopEvent = true;

			// The break exits only the inner loop, so if the string appears under several keys,
			// the last matching key in enumeration order wins.
			foreach( int i in partitionList.Keys)
			{
				List<string> temp = partitionList[i];
				for (int j = 0; j < temp.Count; ++j)
				{
					if (temp[j] == partition)
					{
						// This can refill the list and select item 0 through SelectedIndexChanged.
						// isStopEvent keeps those text changes silent, and the next line restores
						// the requested text.
						PartitionTypeIndex = i;
						break;
					}
				}
			}

			comboBoxWithHeadlineBlinkPartition.Text = partition;
			// Syncs the comparison baseline, so only later edits that really differ raise
			// ParamChanged.
			prevPartition = comboBoxWithHeadlineBlinkPartition.Text;

			isStopEvent = false;
		}

		public void SetBlinkPartitionWithoutEvent(string value)
		{
			isStopEvent = true;
			// prevPartition is not updated here. The next unmuted TextChanged compares against the
			// older reported value and raises ParamChanged if the text differs.
			BlinkPartition = value;
			isStopEvent = false;
		}

		private void ComboBoxWithHeadlineBlinkPartition_TextChanged(object sender, EventArgs e)
		{
			if( isStopEvent == false)
			{
				string temp = prevPartition;
				if( comboBoxWithHeadlineBlinkPartition.Text != temp)
				{
					OnParamChanged(sender, e);

					prevPartition = comboBoxWithHeadlineBlinkPartition.Text;
				}
			}
		}
		private void ButtonPlus_Click(object sender, EventArgs e)
		{
			OnPlusButtonClick(this, e);
			// Subscribers may have changed the text silently. This explicit call then compares
			// against prevPartition and raises ParamChanged once if the text changed.
			ComboBoxWithHeadlineBlinkPartition_TextChanged(sender, e);
		}

		private void ButtonMinus_Click(object sender, EventArgs e)
		{
			OnMinusButtonClick(this, e);
			ComboBoxWithHeadlineBlinkPartition_TextChanged(sender, e);
		}

		private void ComboBoxWithHeadlineSettingType_SelectedIndexChanged(object sender, EventArgs e)
		{
			int temp = prevTypeIndex;
			// Selecting the same index again does not refill the list, so the current partition
			// text is kept.
			if( comboBoxWithHeadlineSettingType.SelectedIndex != temp)
			{
				// コンボボックス再設定
				SetComboBox();
				prevTypeIndex = comboBoxWithHeadlineSettingType.SelectedIndex;
			}
		}

		private void SpuitButton_ButtonClick(object sender, EventArgs e)
		{
			if (SpuitButtonClick != null)
			{
				// イベント通知
				SpuitButtonClick(this, e);
			}
		}
	}
}
