/*
 * A WinForms child panel for a piping command that lets the user choose a rise or fall direction,
 * a positive pitch and a base floor. The constructor fills the floor list from the command's
 * floor-height setting and selects the current floor. Pitch is loaded and saved under a parameter
 * key picked by the material mode. Clicking a direction button toggles it and raises PanelChanged,
 * and pitch edits raise it only while a direction is set. Choosing a floor pushes the name into
 * the setting panel before raising BaseFloorChanged.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// コマンドパネル 立上げ／立下げ
	/// </summary>
	public class PipingCreateUpDnPanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel
	{
		#region Local values

		private FlatButton flatButtonDn;
		private FlatButton flatButtonUp;
		private ValueBox textBoxWithUnitPitch;
		private ValueBox comboBoxBaseFloorName;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private Container components = null;

		private Command command;	// For Update prameters
		private PipingCreateSettingPanel settingPanel;	// CmdPanel変更要求対応
		private int materialMode;	// CmdPanel変更要求対応

		#endregion


		#region Constructors

		public PipingCreateUpDnPanel( Command command, PipingCreateSettingPanel settingPanel , int materialMode )
		{
			try 
			{
				// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				// The UpDownFlag setter only touches the buttons, so it must run after
				// InitializeComponent has created them.
				this.UpDownFlag = DEF_UpDnFlg;
				this.materialMode = materialMode;
				this.command = command;
				this.settingPanel = settingPanel;

                FloorHeightSetting floorHeightSetting = command.FloorHeightSetting;

                this.comboBoxBaseFloorName.Items.Clear();
                ((ArrayList)this.comboBoxBaseFloorName.Items).AddRange(floorHeightSetting.GetNamesArray());
                int currentFloorNo = floorHeightSetting.CurrentFloorNo;
                // A negative current floor leaves nothing selected, and BaseFloorName then returns
                // an empty string.
                if (currentFloorNo >= 0)
                {
                    // The code treats the name list as ordered opposite to floor numbers. For
                    // example, with 5 floors and current floor 1, index 5 - 1 - 1 = 3 is selected.
                    int invertNo = floorHeightSetting.FloorCount - currentFloorNo - 1;
                    this.comboBoxBaseFloorName.SelectedIndex = invertNo;
                }

                this.Text = "立上げ／立下げ";
			}
			catch 
			{
				// コンストラクタが失敗したときは、リソースが解放されないので明示的にDisposeを実行する
				this.Dispose();
				// The bare rethrow keeps the original exception and stack after the partly built
				// control is disposed.
				throw;
			}
		}

		#endregion

		#region Controls

		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PipingCreateUpDnPanel));
			this.flatButtonDn = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonUp = new ValleLia.Forms.Controls.FlatButton();
			this.textBoxWithUnitPitch = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxBaseFloorName = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			// 
			// flatButtonDn
			// 
			resources.ApplyResources(this.flatButtonDn, "flatButtonDn");
			this.flatButtonDn.ButtonImageKey = "HeightDn";
			this.flatButtonDn.FlatStyle = false;
			this.flatButtonDn.Name = "flatButtonDn";
			this.flatButtonDn.ShowImage = true;
			this.flatButtonDn.ButtonClick += new System.EventHandler(this.flatButtonDn_ButtonClick);
			// 
			// flatButtonUp
			// 
			resources.ApplyResources(this.flatButtonUp, "flatButtonUp");
			this.flatButtonUp.ButtonImageKey = "HeightUp";
			this.flatButtonUp.FlatStyle = false;
			this.flatButtonUp.Name = "flatButtonUp";
			this.flatButtonUp.ShowImage = true;
			this.flatButtonUp.ButtonClick += new System.EventHandler(this.flatButtonUp_ButtonClick);
			// 
			// textBoxWithUnitPitch
			// 
			resources.ApplyResources(this.textBoxWithUnitPitch, "textBoxWithUnitPitch");
			this.textBoxWithUnitPitch.Name = "textBoxWithUnitPitch";
			this.textBoxWithUnitPitch.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			this.textBoxWithUnitPitch.TextChanged += new System.EventHandler(this.textBoxWithUnitPitch_TextChanged);
			// 
			// comboBoxBaseFloorName
			// 
			resources.ApplyResources(this.comboBoxBaseFloorName, "comboBoxBaseFloorName");
			this.comboBoxBaseFloorName.Name = "comboBoxBaseFloorName";
			this.comboBoxBaseFloorName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxBaseFloorName.SelectedIndexChanged += new System.EventHandler(this.ComboBoxBaseFloorName_SelectedIndexChanged);
			// 
			// PipingCreateUpDnPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.comboBoxBaseFloorName);
			this.Controls.Add(this.textBoxWithUnitPitch);
			this.Controls.Add(this.flatButtonDn);
			this.Controls.Add(this.flatButtonUp);
			this.Name = "PipingCreateUpDnPanel";
			this.ResumeLayout(false);

		}
		#endregion // Controls

		#region Event handlers
		/// <summary>
		/// PanelChanged
		/// </summary>
		public event System.EventHandler PanelChanged;		// ICommandChildPanel

		/// <summary>
		/// BaseFloorChanged
		/// </summary>
		public event System.EventHandler BaseFloorChanged;	// ICommandChildPanel

		#endregion  // Event handlers
		#region Properties

		/// <summary>
		/// Arise/Fall 指定(1:立上げ -1:立下げ)
		/// </summary>
		public int UpDownFlag
		{
			get
			{
				// Up is tested first, so it would win if both were checked. The setter never
				// checks both.
				if (this.flatButtonUp.Checked)
					return 1;
				else if (this.flatButtonDn.Checked)
					return -1;
				else
					return 0;
			}
			set
			{
				// Values other than -1, 0 and 1 match no case and leave the buttons unchanged.
				switch (value)
				{
					case -1:
						this.flatButtonUp.Checked = false;
						this.flatButtonDn.Checked = true;
						break;
					case 0:
						this.flatButtonUp.Checked = false;
						this.flatButtonDn.Checked = false;
						break;
					case 1:
						this.flatButtonUp.Checked = true;
						this.flatButtonDn.Checked = false;
						break;
				}
			}
		}

		/// <summary>
		/// ピッチ
		/// </summary>
		public double Pitch
		{
			get
			{
				// Reading has a side effect: a negative entry such as -250 is written back to the
				// box as 250, and 250 is returned.
				double ret = this.textBoxWithUnitPitch.ValueDouble;
				if (ret < 0.0)
					this.textBoxWithUnitPitch.ValueDouble = -ret;
				return System.Math.Abs(ret);
			}
			set
			{
				this.textBoxWithUnitPitch.ValueDouble = value;
			}
		}

		/// <summary>
		/// BaseFloorName
		/// </summary>
		public string BaseFloorName
		{
			get
			{
				int index = this.comboBoxBaseFloorName.SelectedIndex;
				// An index of -1 or one past the item count yields an empty string instead of
				// throwing.
				if (0 <= index && this.comboBoxBaseFloorName.Items.Count > index)
					return (string)this.comboBoxBaseFloorName.Items[index];
				else
					return "";
			}

			set
			{
				// A name not in the list is ignored, and the previous selection stays.
				int sel = this.comboBoxBaseFloorName.IndexOf(value);
				if (sel >= 0)
					this.comboBoxBaseFloorName.SelectedIndex = sel;
			}
		}
		#endregion


		#region Methods

		/// <summary>
		/// AcquireParameters
		/// </summary>
		public virtual void AcquireParameters()
		{
			string key;
			// Mode 0 maps to Pipe, 1 to Duct, and any other value to Elec. DEF_Pitch (500.0) is
			// passed as the fallback value.
			switch (this.materialMode)
			{
				case 0:			// 配管
					key = "Pipe";
					break;
				case 1:			// 空調ダクト
					key = "Duct";
					break;
				default:		// 電気
					key = "Elec";
					break;
			}
			this.Pitch = Parameters.GetDouble("CmdPanel.Facility.PipingCreateUpDnPanel." + "Pitch." + key,
											  DEF_Pitch);
		}


		/// <summary>
		/// UpdateParameters
		/// </summary>
		public virtual void UpdateParameters()
		{
			// This mapping must match AcquireParameters, or a saved pitch would be read back under
			// a different key.
			string key;
			switch (this.materialMode)
			{
				case 0:			// 配管
					key = "Pipe";
					break;
				case 1:			// 空調ダクト
					key = "Duct";
					break;
				default:		// 電気
					key = "Elec";
					break;
			}
			// Saving goes through the Pitch getter, so a negative entry is first made positive in
			// the box.
			Parameters.set_Double("CmdPanel.Facility.PipingCreateUpDnPanel." + "Pitch." + key,
								 this.Pitch);
		}


		/// <summary>
		/// AcquireBaseFloor
		/// </summary>
		public virtual void AcquireBaseFloor(string baseFloor)
		{
			this.BaseFloorName = baseFloor;
		}


		/// <summary>
		/// UpdateBaseFloor
		/// </summary>
		public virtual void UpdateBaseFloor(ref string baseFloor)
		{
			baseFloor = this.BaseFloorName;
		}


		/// <summary>
		/// FlatHeightPlan
		/// </summary>
		public void FlatHeightPlan()
		{
			this.UpDownFlag = DEF_UpDnFlg;
		}


		/// <summary>
		/// EnabledFlatButton
		/// </summary>
		public void EnabledFlatButton(bool enable)
		{
			this.textBoxWithUnitPitch.Enabled = enable;
			this.flatButtonUp.Enabled = enable;
			this.flatButtonDn.Enabled = enable;

			// Disabling also resets the direction to neutral, so no hidden up or down choice is
			// left while the controls are greyed out.
			if (!enable)
				FlatHeightPlan();
		}


		/// <summary>
		/// IsEnabledUpDnFlatButton
		/// </summary>
		public bool IsEnabledUpDnFlatButton()
		{
			// Only the Up button is checked, because EnabledFlatButton always enables and disables
			// both buttons together.
			return flatButtonUp.Enabled;
		}

		/// <summary>
		/// CopyBaseFloorName
		/// </summary>
		public void CopyBaseFloorName(ValueBox cbWithHeadline)
		{
			// The target list is cleared first, so repeated copies do not duplicate the names. The
			// selection is copied by index.
			cbWithHeadline.Items.Clear();
			ValueBox value0 = comboBoxBaseFloorName;
			((ArrayList)cbWithHeadline.Items).AddRange(((ArrayList)value0.Items).ToArray());
			cbWithHeadline.SelectedIndex = this.comboBoxBaseFloorName.SelectedIndex;
		}


		/// <summary>
		/// 指示された名称のBaseFloorNameを選択状態にする
		/// </summary>
		public void SelectBaseFloorName(string name)
		{
			// A null name is ignored. An unknown name also leaves the selection as it was.
			if (name == null)
				return;

			int sel = this.comboBoxBaseFloorName.IndexOf(name);

			if (sel >= 0)
				this.comboBoxBaseFloorName.SelectedIndex = sel;
		}

		#endregion


		#region Privates

		/// <summary>
		/// Zero means neither direction, the neutral state.
		/// </summary>
		private const int DEF_UpDnFlg = 0;
		private const double DEF_Pitch = 500.0;

		private void flatButtonDn_ButtonClick(object sender, EventArgs e)
		{
			// A second click on an already active Down button returns the panel to neutral. The
			// button is passed on as the event sender.
			if (this.UpDownFlag != -1)
				this.UpDownFlag = -1;
			else
				this.FlatHeightPlan();

			if (PanelChanged != null)
				PanelChanged(sender, e);
		}


		private void flatButtonUp_ButtonClick(object sender, EventArgs e)
		{
			if (this.UpDownFlag != 1)
				this.UpDownFlag = 1;
			else
				this.FlatHeightPlan();

			if (PanelChanged != null)
				PanelChanged(sender, e);
		}

		private void textBoxWithUnitPitch_TextChanged(object sender, EventArgs e)
		{
			// Pitch only affects the result while a direction is chosen, so edits in the neutral
			// state raise no event.
			if (0 != this.UpDownFlag && PanelChanged != null)
				PanelChanged(sender, e);
		}

		private void ComboBoxBaseFloorName_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The setting panel is updated before the event, so listeners already see the new
			// floor name.
			settingPanel.BaseFloorName = BaseFloorName;
			if (BaseFloorChanged != null)
				BaseFloorChanged(sender, e);
		}
		#endregion

		#region  Dispose
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The finally block runs base disposal even if disposing the components throws.
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
				finally 
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
		#endregion  // Dispose
	}
}
