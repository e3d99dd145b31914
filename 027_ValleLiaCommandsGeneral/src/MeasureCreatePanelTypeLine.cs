/*
 * A user control that lets the user pick one measure line type from seven radio buttons grouped in
 * one panel, with a direction button that shows only after ToContextPanel. AcquireParameters loads
 * the checked states from Settings and UpdateParameters writes them back under the same keys. A
 * second instance linked through InitContextPanel copies its source's state, and every later
 * change on it is mirrored back onto that source instead of calling CommandOperation.RepeatTemp.
 * Each check change refreshes enabled states and raises events for the owner, and Is2dMode
 * disables the depth choice.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// コマンドのパネル設定
	/// </summary>
	public partial class MeasureCreatePanelTypeLine : UserControl, ICommandChildPanel
	{
		public MeasureCreatePanelTypeLine()
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			string key;
			key = "MeasureCreatePanelTypeLineV";
			radioButtonV.Image = SmallImages[key];

			key = "MeasureCreatePanelTypeLineH";
			radioButtonH.Image = SmallImages[key];

			key = "MeasureCreatePanelTypeLineD";
			radioButtonD.Image = SmallImages[key];

			key = "MeasureCreatePanelTypeLineTow";
			radioButtonTwo.Image = SmallImages[key];

			key = "MeasureCreatePanelTypeLineContinuous";
			radioButtonContinuous.Image = SmallImages[key];

			key = "MeasureCreatePanelTypeLine3D";
			radioButton3D.Image = SmallImages[key];


			// The control's height is set to the direction button's top edge, so the button is
			// clipped off as well as hidden; ToContextPanel reverses both.
			Point flatButtonDirectionPoint = flatButtonDirection.Location;
			Height = flatButtonDirectionPoint.Y;
			flatButtonDirection.Visible = false;

			Text = "方向";
		}

		#region Public field/property 'Is2dMode'
		public bool Is2dMode
		{
			get
			{
				return this.is2dMode;
			}
			set
			{
				// Only a real change has an effect. Switching to 2D while depth is checked moves
				// the selection to horizontal first, and only then does UpdateEnabled disable the
				// depth button, so the checked button is never one that just became disabled.
				if (this.is2dMode != value)
				{
					this.is2dMode = value;
					if (value)
					{
						// ２次元で深起線を選択していたら保持線で上書きする。
						if (IsDepth())
						{
							radioButtonH.Checked = true;
						}
					}
					this.UpdateEnabled();
				}
			}
		}
		#endregion

		#region Public field/property 'Is3DType'
		public bool Is3DType
		{
			get
			{
				// A checked but disabled 3D button reads as false.
				return radioButton3D.Checked && radioButton3D.Enabled;
			}
		}
		#endregion

		#region Public field/property 'SelectedRadioButtonText'
		/// <summary>
		/// ラジオボタン選択状態の文字列を取得します。
		/// </summary>
		public string SelectedRadioButtonText
		{
			get
			{
				// The buttons are tested in a fixed order: Auto, H, V, Two, D, Continuous, 3D. The
				// first checked button's text is returned, or an empty string if none is checked.
				string ret = "";
				if (radioButtonAuto.Checked)
				{
					ret = this.radioButtonAuto.Text;
				}
				else if (this.radioButtonH.Checked)
				{
					ret = this.radioButtonH.Text;
				}
				else if (this.radioButtonV.Checked)
				{
					ret = this.radioButtonV.Text;
				}
				else if (this.radioButtonTwo.Checked)
				{
					ret = this.radioButtonTwo.Text;
				}
				else if (this.radioButtonD.Checked)
				{
					ret = this.radioButtonD.Text;
				}
				else if (this.radioButtonContinuous.Checked)
				{
					ret = this.radioButtonContinuous.Text;
				}
				else if (this.radioButton3D.Checked)
				{
					ret = this.radioButton3D.Text;
				}
				return ret;
			}
		}
		#endregion

		#region Public field/property 'AcquireParameters, UpdateParameters'
		/// <summary>
		/// ラジオボタン状態を取得する。
		/// </summary>
		public virtual void AcquireParameters()
		{
			// Each assignment that changes a button's state fires radioButton_CheckedChanged.
			// Setting a grouped radio button to true unchecks its siblings, so if several keys are
			// stored as true, the last one assigned stays checked. With nothing stored, Auto is
			// the only button checked.
			this.radioButtonAuto.Checked = Settings.GetBoolean("Cmd.General.MeasureCreatePanelTypeLine.radioButtonAuto.1", true);
			this.radioButtonH.Checked = Settings.GetBoolean("Cmd.General.MeasureCreatePanelTypeLine.radioButtonH.1", false);
			this.radioButtonV.Checked = Settings.GetBoolean("Cmd.General.MeasureCreatePanelTypeLine.radioButtonV.1", false);
			this.radioButtonTwo.Checked = Settings.GetBoolean("Cmd.General.MeasureCreatePanelTypeLine.radioButtonTwo.1", false);
			this.radioButtonD.Checked = Settings.GetBoolean("Cmd.General.MeasureCreatePanelTypeLine.radioButtonD.1", false);
			this.radioButtonContinuous.Checked = Settings.GetBoolean("Cmd.General.MeasureCreatePanelTypeLine.radioButtonContinuous.1", false);
			this.radioButton3D.Checked = Settings.GetBoolean("Cmd.General.MeasureCreatePanelTypeLine.radioButton3D.1", false);
		}

		/// <summary>
		/// ラジオボタン状態を保存する。
		/// </summary>
		public virtual void UpdateParameters()
		{
			// These keys must match the ones AcquireParameters reads, or saved choices are lost.
			Settings.set_Boolean("Cmd.General.MeasureCreatePanelTypeLine.radioButtonAuto.1", this.radioButtonAuto.Checked);
			Settings.set_Boolean("Cmd.General.MeasureCreatePanelTypeLine.radioButtonH.1", this.radioButtonH.Checked);
			Settings.set_Boolean("Cmd.General.MeasureCreatePanelTypeLine.radioButtonV.1", this.radioButtonV.Checked);
			Settings.set_Boolean("Cmd.General.MeasureCreatePanelTypeLine.radioButtonTwo.1", this.radioButtonTwo.Checked);
			Settings.set_Boolean("Cmd.General.MeasureCreatePanelTypeLine.radioButtonD.1", this.radioButtonD.Checked);
			Settings.set_Boolean("Cmd.General.MeasureCreatePanelTypeLine.radioButtonContinuous.1", this.radioButtonContinuous.Checked);
			Settings.set_Boolean("Cmd.General.MeasureCreatePanelTypeLine.radioButton3D.1", this.radioButton3D.Checked);
		}
		#endregion


		#region Public field/property 'InitContextPanel'
		public void InitContextPanel(MeasureCreatePanelTypeLine control)
		{
			// contextRibbon is set only after the copy. On a first call, change events raised by
			// the copy therefore take the RepeatTemp branch and are not written back onto control.
			this.radioButtonAuto.Checked = control.radioButtonAuto.Checked;
			this.radioButtonH.Checked = control.radioButtonH.Checked;
			this.radioButtonV.Checked = control.radioButtonV.Checked;
			this.radioButtonTwo.Checked = control.radioButtonTwo.Checked;
			this.radioButtonD.Checked = control.radioButtonD.Checked;
			this.radioButtonContinuous.Checked = control.radioButtonContinuous.Checked;
			this.radioButton3D.Checked = control.radioButton3D.Checked;
			this.Is2dMode = control.Is2dMode;

			this.contextRibbon = control;
		}
		#endregion

		#region Public field/property 'DirectionButtonClicked', 'TypeChanged', 'RadioButton3DCheckedChanged', 'RadioButtonContinuousCheckedChanged'
		/// <summary>
		/// TypeChanged is raised only for the button that became checked. The 3D and continuous
		/// events are raised on both checking and unchecking.
		/// </summary>
		public event EventHandler DirectionButtonClicked;
		public event EventHandler TypeChanged;
		public event EventHandler RadioButton3DCheckedChanged;
		public event EventHandler RadioButtonContinuousCheckedChanged;
		#endregion

		#region Public field/property 'IsAuto', 'IsVertical', 'IsHorizontal', 'IsTwoPoint', 'IsDepth', 'IsContinuous'
		/// <summary>
		/// 方向ボタン状態を取得する。
		/// </summary>
		/// <returns></returns>
		public bool IsAuto()
		{
			return this.radioButtonAuto.Checked;
		}

		/// <summary>
		/// 方向ボタン状態を取得する。
		/// </summary>
		/// <returns></returns>
		public bool IsVertical()
		{
			return this.radioButtonV.Checked;
		}

		/// <summary>
		/// 方向ボタン状態を取得する。
		/// </summary>
		/// <returns></returns>
		public bool IsHorizontal()
		{
			return this.radioButtonH.Checked;
		}

		/// <summary>
		/// 方向ボタン状態を取得する。
		/// </summary>
		/// <returns></returns>
		public bool IsTwoPoint()
		{
			return this.radioButtonTwo.Checked;
		}

		/// <summary>
		/// 方向ボタン状態を取得する。
		/// </summary>
		/// <returns></returns>
		public bool IsDepth()
		{
			return this.radioButtonD.Checked;
		}

		/// <summary>
		/// 方向ボタン状態を取得する。
		/// </summary>
		/// <returns></returns>
		public bool IsContinuous()
		{
			return this.radioButtonContinuous.Checked;
		}
		#endregion

		#region Public field/property 'ToContextPanel'
		/// <summary>
		/// コンテキストバナーで使用可能に設定
		/// </summary>
		public void ToContextPanel(bool disableButton)
		{
			// The height is extended to the button's bottom edge. For example, with the button at
			// Y = 60 and 24 high, the height is 84 instead of 60. The disableButton flag takes
			// effect at the next UpdateEnabled call.
			Point flatButtonDirectionPoint = flatButtonDirection.Location;
			Height = flatButtonDirectionPoint.Y + flatButtonDirection.Height;
			flatButtonDirection.Visible = true;
			this.disableButton = disableButton;
		}
		#endregion

		#region Public field/property 'SetRadioButtonContinuousEnable'
		public void SetRadioButtonContinuousEnable(bool enable)
		{
			this.radioButtonContinuous.Enabled = enable;
		}
		#endregion

		#region Public field/property 'NextChecked'
		public void NextChecked(bool forward)
		{
			// The method finds the checked radio button and then walks the panel's tab order in
			// the given direction. It skips controls that are not radio buttons, such as the
			// direction button, and disabled buttons such as depth in 2D mode. It checks the first
			// enabled radio button it finds, and the walk stops if it comes back to the starting
			// button, leaving the selection unchanged.
			foreach (Control control in panel1.Controls)
			{
				if (control is RadioButton radioButton && radioButton.Checked)
				{
					var nextControl = panel1.GetNextControl(radioButton, forward);
					while (nextControl != control)
					{
						if (nextControl is RadioButton nextRadioButton && nextRadioButton.Enabled)
						{
							nextRadioButton.Checked = true;
							
							return;
						}
						nextControl = panel1.GetNextControl(nextControl, forward);
					}
				}
			}
		}
		#endregion

		#region Private field/property 'UpdateEnabled'
		private void UpdateEnabled()
		{
			// Depth is disabled only in 2D mode. The direction button's state is updated only
			// while it is visible, and it is enabled only when ToContextPanel did not disable it
			// and Auto is checked.
			this.radioButtonD.Enabled = this.is2dMode == false;
			if (this.flatButtonDirection.Visible)
			{
				this.flatButtonDirection.Enabled = !disableButton && radioButtonAuto.Checked;
			}
		}
		#endregion

		#region Private field/property 'radioButton_CheckedChanged'
		private void radioButton_CheckedChanged(object sender, EventArgs e)
		{
			// A single user click runs this handler twice: once for the button that was unchecked
			// and once for the one that was checked.
			this.UpdateEnabled();

			if (this.contextRibbon != null)
			{
				// Writing these states onto the linked control fires that control's own handlers,
				// so it updates its enabled states and raises its own events.
				this.contextRibbon.radioButtonAuto.Checked = this.radioButtonAuto.Checked;
				this.contextRibbon.radioButtonH.Checked = this.radioButtonH.Checked;
				this.contextRibbon.radioButtonV.Checked = this.radioButtonV.Checked;
				this.contextRibbon.radioButtonTwo.Checked = this.radioButtonTwo.Checked;
				this.contextRibbon.radioButtonD.Checked = this.radioButtonD.Checked;
				this.contextRibbon.radioButtonContinuous.Checked = this.radioButtonContinuous.Checked;
				this.contextRibbon.radioButton3D.Checked = this.radioButton3D.Checked;
			}
			else
			{
				CommandOperation.RepeatTemp();
			}
			// sender is compared by reference to tell which specific event to raise.
			if (sender == radioButton3D)
			{
				RadioButton3DCheckedChanged?.Invoke(sender, e);
			}
			else if (sender == radioButtonContinuous)
			{
				RadioButtonContinuousCheckedChanged?.Invoke(sender, e);
			}
			if (sender is RadioButton rb)
			{
				if (rb.Checked)
				{
					TypeChanged?.Invoke(sender, e);
				}
			}
		}
		#endregion

		#region Private field/property 'flatButtonDirection_ButtonClick'
		private void flatButtonDirection_ButtonClick(object sender, EventArgs e)
		{
			// Clicks are only forwarded, and the button is clickable only while UpdateEnabled
			// leaves it enabled.
			this.DirectionButtonClicked?.Invoke(sender, e);
		}

		#endregion
	}
}
