/*
 * Lets the user pick where sequential numbering starts (one of four corners, or selection order)
 * and whether it runs across or down, and keeps both choices in the application Parameters. The
 * radio buttons and the direction combo box take the same path: a change is either written back to
 * a linked context panel, or, when the panel stands alone, stored (except while loading) and
 * announced through OrderChanged. The direction items must exist before AcquireParameters runs,
 * because loading sets the combo's SelectedIndex. InitContextPanel copies the values before it
 * sets the link, so the copying itself still takes the standalone path of the copy.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// カスタムプロパティの連番の順序パネル: 番号を振り始める基準位置 (四隅または選択順) と方向。
	/// MarkerBulkPlacementOrderPanel と同じ並び。指定は Parameters に残す。
	/// </summary>
	public class CustomPropertyNumberOrderPanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// Key prefix; "BasePosition" and "Direction" are appended to it to form the two stored
		/// keys.
		/// </summary>
		private const string KEY = "CmdPanel.Drawing.CustomPropertyNumberOrderPanel.";

		private System.Windows.Forms.RadioButton radioButtonLeftTop;
		private System.Windows.Forms.RadioButton radioButtonRightTop;
		private System.Windows.Forms.RadioButton radioButtonLeftBottom;
		private System.Windows.Forms.RadioButton radioButtonRightBottom;
		private System.Windows.Forms.RadioButton radioButtonSelect;
		private System.Windows.Forms.ComboBox comboBoxDirection;
		private System.ComponentModel.Container components = null;
		/// <summary>Parameters を読んでいるあいだは書き戻さない</summary>
		private bool loading;

		/// <summary>
		/// 設定されているとき (コンテキストの写し)、変更はこのパネルに書き戻され、OrderChanged は起きない
		/// </summary>
		private CustomPropertyNumberOrderPanel contextRibbon;

		/// <summary>順序が変わった</summary>
		public event EventHandler OrderChanged;

		public CustomPropertyNumberOrderPanel()
		{
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			this.Text = "順序";
			// Item 0 is horizontal and item 1 is vertical, which is the mapping that Horizontal
			// and the Direction parameter both rely on.
			this.comboBoxDirection.Items.Add("横方向");
			this.comboBoxDirection.Items.Add("縦方向");
			AcquireParameters();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.radioButtonLeftTop = new System.Windows.Forms.RadioButton();
			this.radioButtonRightTop = new System.Windows.Forms.RadioButton();
			this.radioButtonLeftBottom = new System.Windows.Forms.RadioButton();
			this.radioButtonRightBottom = new System.Windows.Forms.RadioButton();
			this.radioButtonSelect = new System.Windows.Forms.RadioButton();
			this.comboBoxDirection = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			SetupRadioButton(this.radioButtonLeftTop, "radioButtonLeftTop", "左上", 8, 6);
			SetupRadioButton(this.radioButtonRightTop, "radioButtonRightTop", "右上", 100, 6);
			SetupRadioButton(this.radioButtonLeftBottom, "radioButtonLeftBottom", "左下", 8, 28);
			SetupRadioButton(this.radioButtonRightBottom, "radioButtonRightBottom", "右下", 100, 28);
			SetupRadioButton(this.radioButtonSelect, "radioButtonSelect", "選択順", 8, 50);
			// 
			// comboBoxDirection
			// 
			this.comboBoxDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDirection.Location = new System.Drawing.Point(8, 74);
			this.comboBoxDirection.Name = "comboBoxDirection";
			this.comboBoxDirection.Size = new System.Drawing.Size(150, 21);
			this.comboBoxDirection.SelectedIndexChanged += new EventHandler(this.comboBoxDirection_SelectedIndexChanged);
			// 
			// CustomPropertyNumberOrderPanel
			// 
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.comboBoxDirection);
			this.Name = "CustomPropertyNumberOrderPanel";
			this.Size = new System.Drawing.Size(200, 102);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// All five buttons sit directly on this panel, so WinForms treats them as one group and
		/// checking one unchecks the others; every button shares RadioButton_CheckedChanged.
		/// </summary>
		private void SetupRadioButton(System.Windows.Forms.RadioButton radioButton, string name, string text, int x, int y)
		{
			radioButton.AutoSize = true;
			radioButton.Location = new System.Drawing.Point(x, y);
			radioButton.Name = name;
			radioButton.Text = text;
			radioButton.UseVisualStyleBackColor = true;
			radioButton.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
			this.Controls.Add(radioButton);
		}

		/// <summary>
		/// 算出基準位置設定 (BasePosition の setter はこの並びの番号でボタンを選ぶ)
		/// </summary>
		public enum BasePositionType
		{
			LeftTop,		// 左上
			RightTop,		// 右上
			LeftBottom,		// 左下
			RightBottom,	// 右下
			Select,			// 選択
		}

		/// <summary>
		/// 算出基準位置
		/// </summary>
		public BasePositionType BasePosition
		{
			get
			{
				// If no button is checked, the chain falls through and reports Select.
				if (radioButtonLeftTop.Checked) return BasePositionType.LeftTop;
				else if (radioButtonRightTop.Checked) return BasePositionType.RightTop;
				else if (radioButtonLeftBottom.Checked) return BasePositionType.LeftBottom;
				else if (radioButtonRightBottom.Checked) return BasePositionType.RightBottom;
				else return BasePositionType.Select;
			}
			set
			{
				List<System.Windows.Forms.RadioButton> radioButtons = new List<System.Windows.Forms.RadioButton>();
				radioButtons.Add(this.radioButtonLeftTop);
				radioButtons.Add(this.radioButtonRightTop);
				radioButtons.Add(this.radioButtonLeftBottom);
				radioButtons.Add(this.radioButtonRightBottom);
				radioButtons.Add(this.radioButtonSelect);
				// The enum value cast to int picks the button by its list position: RightBottom
				// (3) checks the fourth button and unchecks the rest. A value outside 0–4 unchecks
				// every button, and the getter then reports Select.
				for (int i = 0; i < radioButtons.Count; ++i)
				{
					radioButtons[i].Checked = i == (int)value;
				}
			}
		}

		/// <summary>
		/// 横方向 (項目 0 が横方向、1 が縦方向)
		/// </summary>
		public bool Horizontal
		{
			get { return comboBoxDirection.SelectedIndex == 0; }
			set { comboBoxDirection.SelectedIndex = value ? 0 : 1; }
		}

		/// <summary>
		/// パネルの有効/無効 (順序は一つずつ選ぶときだけ意味を持つ)
		/// </summary>
		public void EnabledPanel(bool enabled)
		{
			// Enables or disables every child control, then reapplies the rule that direction is
			// only usable for a corner start.
			foreach (Control control in this.Controls)
			{
				control.Enabled = enabled;
			}
			if (enabled)
			{
				comboBoxDirection.Enabled = !radioButtonSelect.Checked;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// パラメータの取得
		/// </summary>
		public virtual void AcquireParameters()
		{
			loading = true;
			// Setting BasePosition fires CheckedChanged, so loading is already true and the value
			// just read is not written straight back.
			this.BasePosition = ValleLia.Application.Parameters.GetEnum<BasePositionType>(KEY + "BasePosition", BasePositionType.LeftTop);
			int direction = ValleLia.Application.Parameters.GetInt32(KEY + "Direction", 0);
			// Any stored value other than 1 is shown as horizontal, so an unexpected number can
			// never produce an invalid index.
			this.comboBoxDirection.SelectedIndex = (direction == 1) ? 1 : 0;
			loading = false;
		}

		/// <summary>
		/// パラメータの更新
		/// </summary>
		public virtual void UpdateParameters()
		{
			ValleLia.Application.Parameters.SetValue<BasePositionType>(KEY + "BasePosition", this.BasePosition);
			// Stores the raw combo index, which AcquireParameters reads back with only 1 meaning
			// vertical.
			ValleLia.Application.Parameters.set_Int32(KEY + "Direction", this.comboBoxDirection.SelectedIndex);
		}

		/// <summary>
		/// コンテキストの写しを作る: 位置と方向を写し、以後の変更は control に書き戻す
		/// </summary>
		public void InitContextPanel(CustomPropertyNumberOrderPanel control)
		{
			this.BasePosition = control.BasePosition;
			this.Horizontal = control.Horizontal;
			this.contextRibbon = control;
		}

		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// CheckedChanged fires for both the button being unchecked and the one being checked;
			// handling only the checked one gives a single store and a single event per switch.
			if (!((System.Windows.Forms.RadioButton)sender).Checked)
			{
				return;
			}
			// 方向は四隅のときだけ使う
			comboBoxDirection.Enabled = !radioButtonSelect.Checked && radioButtonSelect.Enabled;
			if (contextRibbon != null)
			{
				// Setting the source's BasePosition fires the source's own handler, which then
				// stores the value and raises the source's OrderChanged.
				contextRibbon.BasePosition = this.BasePosition;
			}
			else
			{
				if (!loading)
				{
					UpdateParameters();
				}
				// Raised even while loading; only storing is suppressed during loading.
				OrderChanged?.Invoke(sender, e);
			}
		}

		private void comboBoxDirection_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				// Changing the source's combo fires the source's handler, so the source stores the
				// value and raises its own OrderChanged.
				contextRibbon.Horizontal = this.Horizontal;
			}
			else
			{
				if (!loading)
				{
					UpdateParameters();
				}
				OrderChanged?.Invoke(sender, e);
			}
		}
	}
}
