/*
 * Offers one choice among adding, moving and deleting purpose marks plus a reset button, and
 * stores the choice as 0, 1 or 2 under ParameterKey + "Mode". The constructor restores the saved
 * choice before wiring CheckedChanged, so restoring neither saves nor raises PanelChanged. Later
 * changes save the index first, then raise PanelChanged; the button and outside callers both raise
 * ResetClicked through RiseResetEvent.
 */
using System;
using System.Windows.Forms;
using Button = System.Windows.Forms.Button;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 用途記号編集の編集方法パネルです：追加／移動／削除のどれか1つと、用途記号を元に戻す[リセット]ボタン。
	/// </summary>
	public class PurposeMarkEditPanel : FacilityChildPanel
	{
		private readonly RadioButton addRadioButton;
		private readonly RadioButton moveRadioButton;
		private readonly RadioButton deleteRadioButton;
		private readonly Button resetButton;

		/// <summary>編集方法が変わったとき</summary>
		public event EventHandler PanelChanged;

		/// <summary>[リセット]が押されたとき</summary>
		public event EventHandler ResetClicked;

		public PurposeMarkEditPanel()
			: base("編集方法")
		{
			addRadioButton = AddRadio("追加");
			moveRadioButton = AddRadio("移動");
			deleteRadioButton = AddRadio("削除");
			resetButton = AddRow(new Button { Text = "リセット", AutoSize = true, UseVisualStyleBackColor = true });
			ValleLia.Application.ToolTip.Set(moveRadioButton, "移動", "用途記号を移動します", 2);
			ValleLia.Application.ToolTip.Set(deleteRadioButton, "削除", "用途記号を削除します", 2);
			AcquireParameters();
			addRadioButton.CheckedChanged += RadioButton_CheckedChanged;
			moveRadioButton.CheckedChanged += RadioButton_CheckedChanged;
			deleteRadioButton.CheckedChanged += RadioButton_CheckedChanged;
			resetButton.Click += (sender, e) => RiseResetEvent();
		}

		/// <summary>用途記号を追加する</summary>
		public bool Add
		{
			get { return addRadioButton.Checked; }
			// Assigning false is ignored; to leave this mode, set another mode's property to true.
			set { if (value) addRadioButton.Checked = true; }
		}

		/// <summary>用途記号を移動する</summary>
		public bool Move
		{
			get { return moveRadioButton.Checked; }
			set { if (value) moveRadioButton.Checked = true; }
		}

		/// <summary>用途記号を削除する</summary>
		public bool Delete
		{
			get { return deleteRadioButton.Checked; }
			set { if (value) deleteRadioButton.Checked = true; }
		}

		/// <summary>[リセット]と同じく ResetClicked を起こします（コンテキストパネルのボタンから呼ばれます）。</summary>
		public void RiseResetEvent()
		{
			EventHandler handler = ResetClicked;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		public override void AcquireParameters()
		{
			int mode = ValleLia.Application.Parameters.GetInt32(ParameterKey + "Mode", 0);
			// Stored values outside 0 to 2 fall back to add; for example a stored 7 checks
			// addRadioButton.
			CheckIndex((mode >= 0 && mode <= 2) ? mode : 0, addRadioButton, moveRadioButton, deleteRadioButton);
		}

		public override void UpdateParameters()
		{
			if (!SaveParameters) return;
			// If CheckedIndex returns a negative value, Math.Max stores 0 so the next
			// AcquireParameters selects add.
			ValleLia.Application.Parameters.set_Int32(ParameterKey + "Mode", System.Math.Max(0, CheckedIndex(addRadioButton, moveRadioButton, deleteRadioButton)));
		}

		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			var radioButton = sender as RadioButton;
			// The button losing its check also fires CheckedChanged; returning for it means each
			// switch saves and raises PanelChanged only once.
			if (radioButton != null && !radioButton.Checked) return;
			UpdateParameters();
			EventHandler handler = PanelChanged;
			if (handler != null) handler(this, e);
		}
	}
}
