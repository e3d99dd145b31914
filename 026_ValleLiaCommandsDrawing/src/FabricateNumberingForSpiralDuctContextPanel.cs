/*
 * A context panel for spiral duct numbering that edits three panels directly. settingPanel owns
 * the overwrite and overlap options, methodPanel owns the scope code 0, 1 or 2, and jointPanel
 * owns the before and after joint flags. The constructor builds the controls in code, copies the
 * panels' values into them and only then sets started. After that, the two shared handlers write
 * each change back to its panel. The joint boxes are enabled only while the one-by-one scope is
 * checked.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 右クリックパネル (スパイラルダクトの加工番号): the way of picking (one by one, by area, all) of
	/// the spiral duct panel, overwriting and overlap of the numbering panel, and the joints before
	/// and after of the joint panel. Each change is written straight back to its panel.
	/// </summary>
	public class FabricateNumberingForSpiralDuctContextPanel : UserControl
	{
		/// <summary>
		/// All three panels are dereferenced in the constructor, so none of them may be null here.
		/// </summary>
		private readonly FabricateNumberingPanel settingPanel;
		private readonly FabricateNumberingSpiralDuctPanel methodPanel;
		private readonly FabricateNumberingPanel3 jointPanel;
		private RadioButton radioButtonOne;
		private RadioButton radioButtonArea;
		private RadioButton radioButtonAll;
		private CheckBox checkBoxOverWrite;
		private CheckBox checkBoxOverlap;
		private CheckBox checkBoxBefore;
		private CheckBox checkBoxNext;
		private bool started;

		public FabricateNumberingForSpiralDuctContextPanel(
			FabricateNumberingPanel settingPanel,
			FabricateNumberingSpiralDuctPanel methodPanel,
			FabricateNumberingPanel3 jointPanel)
		{
			this.settingPanel = settingPanel;
			this.methodPanel = methodPanel;
			this.jointPanel = jointPanel;
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			int radioNo = methodPanel.RadioNo;
			// A code outside 0 to 2 leaves no scope radio checked, which also disables both joint
			// boxes.
			this.radioButtonOne.Checked = radioNo == 0;
			this.radioButtonArea.Checked = radioNo == 1;
			this.radioButtonAll.Checked = radioNo == 2;
			this.checkBoxOverWrite.Checked = settingPanel.OverWrite;
			this.checkBoxOverlap.Checked = settingPanel.Overlap;
			this.checkBoxBefore.Checked = jointPanel.BeforeJoint;
			this.checkBoxNext.Checked = jointPanel.NextJoint;
			this.UpdateJointEnabled();
			// Until here the controls only show the panels' state and write nothing back.
			this.started = true;
		}

		private void UpdateJointEnabled()
		{
			// The joints before and after are picked only when numbering one by one.
			this.checkBoxBefore.Enabled = this.radioButtonOne.Checked;
			this.checkBoxNext.Enabled = this.radioButtonOne.Checked;
		}

		private void Radio_CheckedChanged(object sender, EventArgs e)
		{
			RadioButton button = (RadioButton)sender;
			this.UpdateJointEnabled();
			// CheckedChanged fires for the button being cleared as well as the one being set. Only
			// the set button writes, so methodPanel gets one write per switch. The enabled update
			// runs before this guard, so it also applies during construction.
			if (!this.started || !button.Checked)
			{
				return;
			}
			// Any radio other than One or Area maps to 2, the all scope.
			this.methodPanel.RadioNo = button == this.radioButtonOne ? 0 : button == this.radioButtonArea ? 1 : 2;
		}

		private void CheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (!this.started)
			{
				return;
			}
			if (sender == this.checkBoxOverWrite)
			{
				this.settingPanel.OverWrite = this.checkBoxOverWrite.Checked;
			}
			else if (sender == this.checkBoxOverlap)
			{
				this.settingPanel.Overlap = this.checkBoxOverlap.Checked;
			}
			else if (sender == this.checkBoxBefore)
			{
				this.jointPanel.BeforeJoint = this.checkBoxBefore.Checked;
			}
			else
			{
				this.jointPanel.NextJoint = this.checkBoxNext.Checked;
			}
		}

		/// <summary>
		/// Places the control at x 4 and the given top with a fixed 150 by 20 size. The handler is
		/// attached only to radio buttons and check boxes.
		/// </summary>
		private T Add<T>(T control, string text, int top, EventHandler handler) where T : ButtonBase
		{
			control.Location = new System.Drawing.Point(4, top);
			control.Size = new System.Drawing.Size(150, 20);
			control.Text = text;
			if (control is RadioButton radio)
			{
				radio.CheckedChanged += handler;
			}
			else if (control is CheckBox check)
			{
				check.CheckedChanged += handler;
			}
			return control;
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			Panel methodGroup = new Panel();
			methodGroup.Location = new System.Drawing.Point(0, 0);
			methodGroup.Size = new System.Drawing.Size(156, 66);
			this.radioButtonOne = this.Add(new RadioButton(), "個別指定", 2, this.Radio_CheckedChanged);
			this.radioButtonArea = this.Add(new RadioButton(), "範囲指定", 22, this.Radio_CheckedChanged);
			this.radioButtonAll = this.Add(new RadioButton(), "すべて", 42, this.Radio_CheckedChanged);
			methodGroup.Controls.Add(this.radioButtonOne);
			methodGroup.Controls.Add(this.radioButtonArea);
			methodGroup.Controls.Add(this.radioButtonAll);
			this.checkBoxOverWrite = this.Add(new CheckBox(), "上書きする", 70, this.CheckBox_CheckedChanged);
			this.checkBoxOverlap = this.Add(new CheckBox(), "重複を許可する", 90, this.CheckBox_CheckedChanged);
			this.checkBoxBefore = this.Add(new CheckBox(), "前の継手", 110, this.CheckBox_CheckedChanged);
			this.checkBoxNext = this.Add(new CheckBox(), "後の継手", 130, this.CheckBox_CheckedChanged);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(methodGroup);
			this.Controls.Add(this.checkBoxOverWrite);
			this.Controls.Add(this.checkBoxOverlap);
			this.Controls.Add(this.checkBoxBefore);
			this.Controls.Add(this.checkBoxNext);
			this.Name = "FabricateNumberingForSpiralDuctContextPanel";
			this.Size = new System.Drawing.Size(156, 154);
			this.ResumeLayout(false);
		}
	}
}
