/*
 * Collects the options for automatically placing stand-pipe marks: leader direction, automatic
 * top/bottom checking, number-only or unit text, and a refrigerant size flag edited through a
 * drop-down. AcquireParameters loads saved settings into the controls, and UpdateParameters writes
 * them back under matching keys. The direction combo is enabled only while checkBox1 is checked,
 * which SetEnable keeps in step. The refrigerant flag lives in a field, not a control; the
 * drop-down receives it when opened and hands it back when closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Drawing;
using Ctl = ValleLia.Forms.Controls;
using ValleLia.Forms.Controls;


namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// StandPipeMarkAutoCreatePanel の概要の説明です。
	/// </summary>
	public partial class StandPipeMarkAutoCreatePanel : UserControl, ICommandChildPanel
	{
		private static int arrowShapeFlagBackup;
		private StandPipeMarkAutoCreatePanelDropDown markTypeDropDown;
		private bool refrigerantSizeMark;

		public StandPipeMarkAutoCreatePanel()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont( this );
			this.Text = "作図方法";
			// The item order fixes the index that ArrowDirection returns and that is stored: 0 up,
			// 1 down, 2 none, so reordering changes the meaning of saved values.
			string s;
			//
			comboBoxWithHeadlineDirection.Items.Add(s = "上向き");
			comboBoxWithHeadlineDirection.Items.Add(s = "下向き");
			comboBoxWithHeadlineDirection.Items.Add(s = "なし");
			//
			SetEnable();

		}

		/// <summary>
		///引き出し線方向ガイド　－　－１：引き出し線なし　０：上向き　１：下向き
		/// 矢印付引出し線の矢印の有無指定
		/// </summary>
		public int ArrowDirection
		{
			get
			{
				// With checkBox1 off the result is -1 whatever the combo shows; with it on and
				// "下向き" selected the result is 1.
				if (!checkBox1.Checked)	// 指定なしの場合
					return -1;
				return comboBoxWithHeadlineDirection.SelectedIndex;
			}
		}
		public bool IsAutoCheckTopBottom
		{
			get	{ return this.checkBoxAutoCheckTopBottom.Checked; }
		}
		public bool IsNumberOnly
		{
			get	{ return this.radioButtonNumber.Checked; }
		}

		public bool RefrigerantSizeMark
		{
			get { return refrigerantSizeMark; }
			set { refrigerantSizeMark = value; }
		}

		public virtual void AcquireParameters()
		{
			// 自動方向の検査
			checkBoxAutoCheckTopBottom.Checked = Parameters.GetBoolean("CmdPanel.Facility.StandPipeMarkAutoCreatePanel.AutoCheckTopBottom", true);
			// 方向のチェック
			comboBoxWithHeadlineDirection.SelectedIndex = Parameters.GetInt32("CmdPanel.Facility.StandPipeMarkAutoCreatePanel.ArrowDirection", 0);
			// Setting Checked raises CheckedChanged when the value changes, which runs SetEnable
			// so the combo's enabled state follows the loaded value.
			checkBox1.Checked = Parameters.GetBoolean("CmdPanel.Facility.StandPipeMarkCreatePanel.ArrowDirectionCheck", false);
			// 保存値
			byte bUnitSelected;
			bool bNumber = Parameters.GetBoolean("CmdPanel.Facility.StandPipeMarkAutoCreatePanel.NumberOnly",true);
			radioButtonNumber.Checked = bNumber;
			// The unit button is the inverse of the number button: a stored false gives
			// bUnitSelected 1, so radioButtonUnit is checked.
			radioButtonUnit.Checked = (bUnitSelected = (byte) ( bNumber ? 0 : 1)) != 0;

			string parameterId = "CmdPanel.Facility.StandPipeMarkAutoCreatePanel.RefrigerantSizeMark";
			bool defaultValue = false;
			// Plan mode keeps its own value under a ".Plan" key and defaults to true; other modes
			// default to false.
			if (ValleLia.Application.PlanMode)
			{
				parameterId += ".Plan";
				defaultValue = true;
			}
			RefrigerantSizeMark = Parameters.GetBoolean( parameterId, defaultValue );
		}
		public virtual void UpdateParameters()
		{
			// 自動方向の検査
			Parameters.SetBoolean("CmdPanel.Facility.StandPipeMarkAutoCreatePanel.AutoCheckTopBottom", this.checkBoxAutoCheckTopBottom.Checked);
			// 方向のチェック
			Parameters.SetInt32("CmdPanel.Facility.StandPipeMarkAutoCreatePanel.ArrowDirection",this.comboBoxWithHeadlineDirection.SelectedIndex);
			Parameters.SetBoolean("CmdPanel.Facility.StandPipeMarkCreatePanel.ArrowDirectionCheck",this.checkBox1.Checked);
			// 保存値
			Parameters.SetBoolean("CmdPanel.Facility.StandPipeMarkAutoCreatePanel.NumberOnly",this.radioButtonNumber.Checked);
			
			string parameterId = "CmdPanel.Facility.StandPipeMarkAutoCreatePanel.RefrigerantSizeMark";
			// The same suffix rule as AcquireParameters, so each mode saves to the key it was read
			// from.
			if (ValleLia.Application.PlanMode)
			{
				parameterId += ".Plan";
			}
			Parameters.SetBoolean(parameterId, RefrigerantSizeMark);
		}

		private void CheckBox1_CheckedChanged(object sender, EventArgs e)
		{
			SetEnable();
		}

		private void SetEnable()
		{
			comboBoxWithHeadlineDirection.Enabled = checkBox1.Checked;
		}

		private void ButtonDropDown_ButtonClick(object sender, EventArgs e)
		{
			markTypeDropDown = new StandPipeMarkAutoCreatePanelDropDown();
			markTypeDropDown.DropDownClosed += OnMarkTypeDropDownClosed;

			var dropDownPanelSize = markTypeDropDown.Size;
			var buttonBounds = this.buttonDropDown.Bounds;
			// buttonBounds are in this panel's coordinates, so they are converted to screen
			// coordinates before the drop-down is placed beside the button.
			var dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds
				(
					this.RectangleToScreen(buttonBounds), 
					dropDownPanelSize
				) ;

			markTypeDropDown.Bounds = dropDownBounds;
			// The current flag is copied in before showing, so the drop-down opens with the
			// panel's value.
			markTypeDropDown.RefrigerantSizeMark = RefrigerantSizeMark;
			markTypeDropDown.Show(this);
		}

		private void OnMarkTypeDropDownClosed(object sender, EventArgs e)
		{
			var dd = markTypeDropDown;
			if (dd != null)
			{
				RefrigerantSizeMark = dd.RefrigerantSizeMark;
			}

			// The field is cleared after the result is read, so a later click starts from a fresh
			// drop-down.
			markTypeDropDown = null;
		}
	}
}
