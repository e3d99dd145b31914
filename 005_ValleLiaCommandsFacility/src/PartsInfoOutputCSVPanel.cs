/*
 * Settings panel for exporting parts information to CSV: the export scope from three radio
 * buttons, whether parts with no equipment number are saved, and a start button. The constructor
 * loads the stored scope and flag before attaching handlers. A scope change is saved and then
 * raised as OnRadioButton_Changed, while the check box only saves. The start button only raises
 * OnButtonStart_Click, and the caller reads the choices through IsSelect, IsAll and
 * IsSaveNullCode.
 */
using System;
using System.Windows.Forms;
using Button = System.Windows.Forms.Button;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 部材情報CSV出力の対象パネルです：対象（選択した要素／カレントビュー／図面全体）、機器番号のない部材も保存するか、[開始する]ボタン。
	/// </summary>
	public class PartsInfoOutputCSVPanel : FacilityChildPanel
	{
		private readonly RadioButton selectRadioButton;
		private readonly RadioButton viewRadioButton;
		private readonly RadioButton allRadioButton;
		private readonly CheckBox saveNullCodeCheckBox;
		private readonly Button startButton;

		/// <summary>[開始する]ボタンが押されたとき</summary>
		public event EventHandler OnButtonStart_Click;

		/// <summary>対象の選び方が変わったとき</summary>
		public event EventHandler OnRadioButton_Changed;

		public PartsInfoOutputCSVPanel()
			: base("開始")
		{
			selectRadioButton = AddRadio("選択した要素");
			// Beside the first row: the command tab shows only the panel's top rows.
			startButton = AddRow(new Button { Text = "開始する", AutoSize = true, UseVisualStyleBackColor = true }, 104, true);
			viewRadioButton = AddRadio("カレントビュー");
			allRadioButton = AddRadio("図面全体");
			saveNullCodeCheckBox = AddCheck("機器番号のない部材も保存する");
			// Runs before the handlers are attached, so restoring the stored scope does not raise
			// OnRadioButton_Changed.
			AcquireParameters();
			selectRadioButton.CheckedChanged += RadioButton_CheckedChanged;
			viewRadioButton.CheckedChanged += RadioButton_CheckedChanged;
			allRadioButton.CheckedChanged += RadioButton_CheckedChanged;
			// The check box only saves its state; it raises no event.
			saveNullCodeCheckBox.CheckedChanged += (sender, e) => UpdateParameters();
			startButton.Click += StartButton_Click;
		}

		/// <summary>選択した要素が対象</summary>
		public bool IsSelect
		{
			get { return selectRadioButton.Checked; }
			set
			{
				// True checks the selection option. False moves to the current view only when the
				// selection option was checked, so a checked whole-drawing option stays as it is.
				if (value)
				{
					selectRadioButton.Checked = true;
				}
				else if (selectRadioButton.Checked)
				{
					viewRadioButton.Checked = true;
				}
			}
		}

		/// <summary>図面全体が対象（どちらでもなければカレントビュー）</summary>
		public bool IsAll
		{
			get { return allRadioButton.Checked; }
		}

		/// <summary>機器番号のない部材も保存する</summary>
		public bool IsSaveNullCode
		{
			get { return saveNullCodeCheckBox.Checked; }
		}

		/// <summary>[開始する]ボタンの使用可否を設定します。</summary>
		public void SetButtonEnable(bool enable)
		{
			startButton.Enabled = enable;
		}

		public override void AcquireParameters()
		{
			// The default here is 1 (current view), and a stored value outside 0 to 2, such as 5,
			// also falls back to 1.
			int mode = ValleLia.Application.Parameters.GetInt32(ParameterKey + "Mode", 1);
			CheckIndex((mode >= 0 && mode <= 2) ? mode : 1, selectRadioButton, viewRadioButton, allRadioButton);
			saveNullCodeCheckBox.Checked = ValleLia.Application.Parameters.GetBoolean(ParameterKey + "SaveNullCode", false);
		}

		public override void UpdateParameters()
		{
			if (!SaveParameters) return;
			// A negative index is clamped to 0 before it is stored.
			ValleLia.Application.Parameters.set_Int32(ParameterKey + "Mode", System.Math.Max(0, CheckedIndex(selectRadioButton, viewRadioButton, allRadioButton)));
			ValleLia.Application.Parameters.set_Boolean(ParameterKey + "SaveNullCode", saveNullCodeCheckBox.Checked);
		}

		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			var radioButton = sender as RadioButton;
			// Only the newly checked button is handled, so one switch saves and raises once.
			if (radioButton != null && !radioButton.Checked) return;
			UpdateParameters();
			EventHandler handler = OnRadioButton_Changed;
			if (handler != null) handler(this, e);
		}

		private void StartButton_Click(object sender, EventArgs e)
		{
			EventHandler handler = OnButtonStart_Click;
			if (handler != null) handler(this, e);
		}
	}
}
