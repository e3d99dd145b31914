/*
 * Panel where the user sets up a beam: the drawing method, breadth, depth, offset from the top,
 * target floor, alignment, and a haunch style and size for each end. AcquireParameters loads the
 * saved values into the controls and into the end-size fields. UpdateParameters writes them back
 * to the shared Parameters store. SetControlEnabled recomputes which controls are enabled whenever
 * the drawing method or either haunch type changes. The end sizes are edited in drop-downs that
 * copy their values back when they close. floorHeightSetting must be assigned before the floor
 * methods run, because AcquireBaseFloor and the floor drop-down handler use it without a null
 * check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities.Architecture;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// Hosted as a command child panel; it takes part in base-floor handling and in moving focus
	/// with the Enter key.
	/// </summary>
	public class BeamCubeCreatePanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel, IMoveFocusByEnterKey
	{
		/// <summary>
		/// The constructor disposes the half-built control if any setup step throws, so a failed
		/// construction does not leak window handles.
		/// </summary>
		public BeamCubeCreatePanel()
		{
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				// The order of these five entries is the contract for HaunchStyle1/HaunchStyle2,
				// which map index 0..4 to NONE, HAUNCH, TAPER, HORIZONTALHAUNCH, HORIZONTALTAPER.
				this.comboBoxWithHeadlineHaunchType1.Items.Add("Normaly");
				this.comboBoxWithHeadlineHaunchType1.Items.Add("Haunch");
				this.comboBoxWithHeadlineHaunchType1.Items.Add("Drop");
				this.comboBoxWithHeadlineHaunchType1.Items.Add("Horizontal haunch");
				this.comboBoxWithHeadlineHaunchType1.Items.Add("Horizontal drop");
				// End 2 gets the same list in the same order, so both ends share one
				// index-to-style mapping.
				this.comboBoxWithHeadlineHaunchType2.Items.Add("Normaly");
				this.comboBoxWithHeadlineHaunchType2.Items.Add("Haunch");
				this.comboBoxWithHeadlineHaunchType2.Items.Add("Drop");
				this.comboBoxWithHeadlineHaunchType2.Items.Add("Horizontal haunch");
				this.comboBoxWithHeadlineHaunchType2.Items.Add("Horizontal drop");
				base.Text = "Drawing method";
				// Sets the initial enabled state. RadioChanged can have no subscribers while the
				// constructor is still running, so nothing outside the panel is notified.
				this.radioTypeComboBox_SelectedChanged(null, null);
				initialized = true;
			}
			finally
			{
				// initialized stays false only if an exception escaped the try block above.
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Designer layout. The image combo's selected index is the value exposed as RadioType, and
		/// each control's position and text come from the resource file.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(BeamCubeCreatePanel));
			this.textBoxBack = new TextBoxWithHeadline();
			this.textBoxBreadth = new TextBoxWithHeadline();
			this.radioTypeComboBox = new FlatComboBox();
			this.helpIcon2 = new HelpIcon();
			this.textBoxIntervalFromTop = new TextBoxWithHeadline();
			this.flatComboBoxFL = new FlatComboBox();
			this.comboBoxWithHeadlineHaunchType1 = new ComboBoxWithHeadline();
			this.label2 = new Label();
			this.buttonAlignmentRight = new FlatButton();
			this.buttonAlignmentCenter = new FlatButton();
			this.buttonAlignmentLeft = new FlatButton();
			this.comboBoxWithHeadlineHaunchType2 = new ComboBoxWithHeadline();
			this.buttonHaunchSize1 = new FlatButton();
			this.buttonHaunchSize2 = new FlatButton();
			base.SuspendLayout();
			resources.ApplyResources(this.textBoxBack, "textBoxBack");
			this.textBoxBack.Name = "textBoxBack";
			this.textBoxBack.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			resources.ApplyResources(this.textBoxBreadth, "textBoxBreadth");
			this.textBoxBreadth.Name = "textBoxBreadth";
			this.textBoxBreadth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.radioTypeComboBox.DropDownStyle = FlatComboBox.DropDownStyleFlags.Image;
			this.radioTypeComboBox.FlatStyle = false;
			resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
			this.radioTypeComboBox.ItemImageKeyArray = new string[]
			{
				"RectangleTwoPoints",
				"LeftRightPoints",
				"RectangleFourPoints",
				"",
				"ContinuouslyPoints"
			};
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = 0;
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new EventHandler(this.radioTypeComboBox_SelectedChanged);
			resources.ApplyResources(this.helpIcon2, "helpIcon2");
			this.helpIcon2.Name = "helpIcon2";
			this.helpIcon2.PageName = "BeamLevelHaunchCreatePanel_1";
			resources.ApplyResources(this.textBoxIntervalFromTop, "textBoxIntervalFromTop");
			this.textBoxIntervalFromTop.Name = "textBoxIntervalFromTop";
			this.textBoxIntervalFromTop.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			resources.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
			this.flatComboBoxFL.ItemImageKeyArray = new string[0];
			this.flatComboBoxFL.ItemWidth = 60;
			this.flatComboBoxFL.Name = "flatComboBoxFL";
			this.flatComboBoxFL.Selected = 0;
			this.flatComboBoxFL.DropDownSelected += new EventHandler(this.flatComboBoxFL_DropDownSelected);
			this.comboBoxWithHeadlineHaunchType1.DropDownStyle = ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxWithHeadlineHaunchType1, "comboBoxWithHeadlineHaunchType1");
			this.comboBoxWithHeadlineHaunchType1.Name = "comboBoxWithHeadlineHaunchType1";
			this.comboBoxWithHeadlineHaunchType1.SelectedIndexChanged += new EventHandler(this.comboBoxWithHeadlineHaunchType1_SelectedIndexChanged);
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			this.buttonAlignmentRight.ButtonImageKey = "SteelAlignRight";
			resources.ApplyResources(this.buttonAlignmentRight, "buttonAlignmentRight");
			this.buttonAlignmentRight.Name = "buttonAlignmentRight";
			this.buttonAlignmentRight.ShowImage = true;
			this.buttonAlignmentRight.ShowText = false;
			this.buttonAlignmentRight.Click += new EventHandler(this.buttonAlignmentRight_Click);
			this.buttonAlignmentCenter.ButtonImageKey = "SteelAlignCenter";
			resources.ApplyResources(this.buttonAlignmentCenter, "buttonAlignmentCenter");
			this.buttonAlignmentCenter.Name = "buttonAlignmentCenter";
			this.buttonAlignmentCenter.ShowImage = true;
			this.buttonAlignmentCenter.ShowText = false;
			this.buttonAlignmentCenter.Click += new EventHandler(this.buttonAlignmentCenter_Click);
			this.buttonAlignmentLeft.ButtonImageKey = "SteelAlignLeft";
			resources.ApplyResources(this.buttonAlignmentLeft, "buttonAlignmentLeft");
			this.buttonAlignmentLeft.Name = "buttonAlignmentLeft";
			this.buttonAlignmentLeft.ShowImage = true;
			this.buttonAlignmentLeft.ShowText = false;
			this.buttonAlignmentLeft.Click += new EventHandler(this.buttonAlignmentLeft_Click);
			this.comboBoxWithHeadlineHaunchType2.DropDownStyle = ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxWithHeadlineHaunchType2, "comboBoxWithHeadlineHaunchType2");
			this.comboBoxWithHeadlineHaunchType2.Name = "comboBoxWithHeadlineHaunchType2";
			this.comboBoxWithHeadlineHaunchType2.SelectedIndexChanged += new EventHandler(this.comboBoxWithHeadlineHaunchType2_SelectedIndexChanged);
			resources.ApplyResources(this.buttonHaunchSize1, "buttonHaunchSize1");
			this.buttonHaunchSize1.DropDownButton = true;
			this.buttonHaunchSize1.FlatStyle = false;
			this.buttonHaunchSize1.Name = "buttonHaunchSize1";
			this.buttonHaunchSize1.Click += new EventHandler(this.buttonHaunchSize1_Click);
			resources.ApplyResources(this.buttonHaunchSize2, "buttonHaunchSize2");
			this.buttonHaunchSize2.DropDownButton = true;
			this.buttonHaunchSize2.FlatStyle = false;
			this.buttonHaunchSize2.Name = "buttonHaunchSize2";
			this.buttonHaunchSize2.Click += new EventHandler(this.buttonHaunchSize2_Click);
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonHaunchSize2);
			this.Controls.Add(this.buttonHaunchSize1);
			this.Controls.Add(this.comboBoxWithHeadlineHaunchType2);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.buttonAlignmentRight);
			this.Controls.Add(this.buttonAlignmentCenter);
			this.Controls.Add(this.buttonAlignmentLeft);
			this.Controls.Add(this.comboBoxWithHeadlineHaunchType1);
			this.Controls.Add(this.helpIcon2);
			this.Controls.Add(this.textBoxIntervalFromTop);
			this.Controls.Add(this.flatComboBoxFL);
			this.Controls.Add(this.radioTypeComboBox);
			this.Controls.Add(this.textBoxBack);
			this.Controls.Add(this.textBoxBreadth);
			base.Name = "BeamCubeCreatePanel";
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// Raised after a drawing-method change, once SetControlEnabled has already updated the
		/// controls.
		/// </summary>
		public event EventHandler RadioChanged;

		/// <summary>
		/// Treats the three alignment buttons as one radio group: 0 is left, 1 is centre, 2 is
		/// right.
		/// </summary>
		public int Position
		{
			get
			{
				if (this.buttonAlignmentLeft.Checked)
				{
					return 0;
				}
				if (this.buttonAlignmentCenter.Checked)
				{
					return 1;
				}
				if (this.buttonAlignmentRight.Checked)
				{
					return 2;
				}
				// If no button is checked, the getter reports left (0).
				return 0;
			}
			set
			{
				if (value == 0)
				{
					this.buttonAlignmentLeft.Checked = true;
					this.buttonAlignmentCenter.Checked = false;
					this.buttonAlignmentRight.Checked = false;
					return;
				}
				if (value == 1)
				{
					this.buttonAlignmentLeft.Checked = false;
					this.buttonAlignmentCenter.Checked = true;
					this.buttonAlignmentRight.Checked = false;
					return;
				}
				// A value outside 0..2 leaves the buttons as they are.
				if (value == 2)
				{
					this.buttonAlignmentLeft.Checked = false;
					this.buttonAlignmentCenter.Checked = false;
					this.buttonAlignmentRight.Checked = true;
				}
			}
		}

		/// <summary>
		/// Breadth, Back and IntervalFromTop read and write their double text boxes directly, so
		/// they always reflect what is on screen.
		/// </summary>
		public double Breadth
		{
			get
			{
				return this.textBoxBreadth.ValueDouble;
			}
			set
			{
				this.textBoxBreadth.ValueDouble = value;
			}
		}

		public double Back
		{
			get
			{
				return this.textBoxBack.ValueDouble;
			}
			set
			{
				this.textBoxBack.ValueDouble = value;
			}
		}

		public double IntervalFromTop
		{
			get
			{
				return this.textBoxIntervalFromTop.ValueDouble;
			}
			set
			{
				this.textBoxIntervalFromTop.ValueDouble = value;
			}
		}

		public int RadioType
		{
			get
			{
				return this.radioTypeComboBox.Selected;
			}
			set
			{
				this.radioTypeComboBox.Selected = value;
			}
		}

		/// <summary>
		/// The setter falls back to the first floor when the index is past the end. For example,
		/// with 3 floors a value of 5 selects index 0. Negative values are passed through
		/// unchanged.
		/// </summary>
		public int SelectedFloor
		{
			get
			{
				return this.flatComboBoxFL.Selected;
			}
			set
			{
				if (this.flatComboBoxFL.Items.Count <= value)
				{
					this.flatComboBoxFL.Selected = 0;
					return;
				}
				this.flatComboBoxFL.Selected = value;
			}
		}

		/// <summary>
		/// The getter returns null when the selection is out of range, such as -1 or an empty list.
		/// </summary>
		public string SelectedFloorName
		{
			get
			{
				if (this.SelectedFloor >= 0 && this.flatComboBoxFL.Items.Count > this.SelectedFloor)
				{
					return this.flatComboBoxFL.Items[this.SelectedFloor];
				}
				return null;
			}
			set
			{
				this.flatComboBoxFL.SelectedText = value;
				// If the name was not found, the setter falls back to the current floor name from
				// floorHeightSetting, or to the first item when there is no setting.
				if (this.flatComboBoxFL.Selected < 0)
				{
					if (this.floorHeightSetting != null)
					{
						this.flatComboBoxFL.SelectedText = this.floorHeightSetting.CurrentFloorName;
						return;
					}
					if (this.flatComboBoxFL.Items.Count > 0)
					{
						this.flatComboBoxFL.Selected = 0;
					}
				}
			}
		}

		/// <summary>
		/// The end sizes (Breadth1/2, Back1/2, HaunchLength1/2) live only in fields, not in
		/// controls. They change only through AcquireParameters or when a haunch-size drop-down
		/// closes.
		/// </summary>
		public double Breadth1
		{
			get
			{
				return this.breadth1;
			}
			set
			{
				this.breadth1 = value;
			}
		}

		public double Breadth2
		{
			get
			{
				return this.breadth2;
			}
			set
			{
				this.breadth2 = value;
			}
		}

		public double Back1
		{
			get
			{
				return this.back1;
			}
			set
			{
				this.back1 = value;
			}
		}

		public double Back2
		{
			get
			{
				return this.back2;
			}
			set
			{
				this.back2 = value;
			}
		}

		public double HaunchLength1
		{
			get
			{
				return this.haunchLength1;
			}
			set
			{
				this.haunchLength1 = value;
			}
		}

		public double HaunchLength2
		{
			get
			{
				return this.haunchLength2;
			}
			set
			{
				this.haunchLength2 = value;
			}
		}

		/// <summary>
		/// Maps the end-1 combo index to a style. An index of -1 or one outside 0..4 reads as NONE.
		/// </summary>
		public ABeam.HaunchStyle HaunchStyle1
		{
			get
			{
				if (this.comboBoxWithHeadlineHaunchType1.SelectedIndex == 0)
				{
					return ABeam.HaunchStyle.NONE;
				}
				if (this.comboBoxWithHeadlineHaunchType1.SelectedIndex == 1)
				{
					return ABeam.HaunchStyle.HAUNCH;
				}
				if (this.comboBoxWithHeadlineHaunchType1.SelectedIndex == 2)
				{
					return ABeam.HaunchStyle.TAPER;
				}
				if (this.comboBoxWithHeadlineHaunchType1.SelectedIndex == 3)
				{
					return ABeam.HaunchStyle.HORIZONTALHAUNCH;
				}
				if (this.comboBoxWithHeadlineHaunchType1.SelectedIndex == 4)
				{
					return ABeam.HaunchStyle.HORIZONTALTAPER;
				}
				return ABeam.HaunchStyle.NONE;
			}
			set
			{
				if (value == ABeam.HaunchStyle.NONE)
				{
					this.comboBoxWithHeadlineHaunchType1.SelectedIndex = 0;
					return;
				}
				if (value == ABeam.HaunchStyle.HAUNCH)
				{
					this.comboBoxWithHeadlineHaunchType1.SelectedIndex = 1;
					return;
				}
				if (value == ABeam.HaunchStyle.TAPER)
				{
					this.comboBoxWithHeadlineHaunchType1.SelectedIndex = 2;
					return;
				}
				if (value == ABeam.HaunchStyle.HORIZONTALHAUNCH)
				{
					this.comboBoxWithHeadlineHaunchType1.SelectedIndex = 3;
					return;
				}
				// Any other style value leaves the combo selection unchanged.
				if (value == ABeam.HaunchStyle.HORIZONTALTAPER)
				{
					this.comboBoxWithHeadlineHaunchType1.SelectedIndex = 4;
				}
			}
		}

		/// <summary>
		/// Same mapping as HaunchStyle1, applied to the end-2 combo.
		/// </summary>
		public ABeam.HaunchStyle HaunchStyle2
		{
			get
			{
				if (this.comboBoxWithHeadlineHaunchType2.SelectedIndex == 0)
				{
					return ABeam.HaunchStyle.NONE;
				}
				if (this.comboBoxWithHeadlineHaunchType2.SelectedIndex == 1)
				{
					return ABeam.HaunchStyle.HAUNCH;
				}
				if (this.comboBoxWithHeadlineHaunchType2.SelectedIndex == 2)
				{
					return ABeam.HaunchStyle.TAPER;
				}
				if (this.comboBoxWithHeadlineHaunchType2.SelectedIndex == 3)
				{
					return ABeam.HaunchStyle.HORIZONTALHAUNCH;
				}
				if (this.comboBoxWithHeadlineHaunchType2.SelectedIndex == 4)
				{
					return ABeam.HaunchStyle.HORIZONTALTAPER;
				}
				return ABeam.HaunchStyle.NONE;
			}
			set
			{
				if (value == ABeam.HaunchStyle.NONE)
				{
					this.comboBoxWithHeadlineHaunchType2.SelectedIndex = 0;
					return;
				}
				if (value == ABeam.HaunchStyle.HAUNCH)
				{
					this.comboBoxWithHeadlineHaunchType2.SelectedIndex = 1;
					return;
				}
				if (value == ABeam.HaunchStyle.TAPER)
				{
					this.comboBoxWithHeadlineHaunchType2.SelectedIndex = 2;
					return;
				}
				if (value == ABeam.HaunchStyle.HORIZONTALHAUNCH)
				{
					this.comboBoxWithHeadlineHaunchType2.SelectedIndex = 3;
					return;
				}
				if (value == ABeam.HaunchStyle.HORIZONTALTAPER)
				{
					this.comboBoxWithHeadlineHaunchType2.SelectedIndex = 4;
				}
			}
		}

		/// <summary>
		/// Raw combo indices, with no mapping to HaunchStyle.
		/// </summary>
		public int HaunchStyleIndex1
		{
			get
			{
				return this.comboBoxWithHeadlineHaunchType1.SelectedIndex;
			}
			set
			{
				this.comboBoxWithHeadlineHaunchType1.SelectedIndex = value;
			}
		}

		public int HaunchStyleIndex2
		{
			get
			{
				return this.comboBoxWithHeadlineHaunchType2.SelectedIndex;
			}
			set
			{
				this.comboBoxWithHeadlineHaunchType2.SelectedIndex = value;
			}
		}

		/// <summary>
		/// Drawing methods 1 and 4 enable breadth and alignment, 0 and 2 disable them, and any
		/// other method leaves them as they were. After that, a horizontal haunch or drop on either
		/// end re-enables breadth for methods 0 and 2. For example, method 0 with end 2 at index 4
		/// leaves breadth enabled but alignment disabled.
		/// </summary>
		protected void SetControlEnabled()
		{
			int selected = this.radioTypeComboBox.Selected;
			if (selected == 1 || selected == 4)
			{
				this.textBoxBreadth.Enabled = true;
				this.buttonAlignmentLeft.Enabled = true;
				this.buttonAlignmentCenter.Enabled = true;
				this.buttonAlignmentRight.Enabled = true;
			}
			else if (selected == 0 || selected == 2)
			{
				this.textBoxBreadth.Enabled = false;
				this.buttonAlignmentLeft.Enabled = false;
				this.buttonAlignmentCenter.Enabled = false;
				this.buttonAlignmentRight.Enabled = false;
			}
			if ((this.comboBoxWithHeadlineHaunchType1.SelectedIndex == 3 || this.comboBoxWithHeadlineHaunchType1.SelectedIndex == 4 || this.comboBoxWithHeadlineHaunchType2.SelectedIndex == 3 || this.comboBoxWithHeadlineHaunchType2.SelectedIndex == 4) && (this.radioTypeComboBox.Selected == 0 || this.radioTypeComboBox.Selected == 2))
			{
				this.textBoxBreadth.Enabled = true;
			}
			// A size button is enabled for any index other than 0 ("Normaly"), including -1.
			if (this.comboBoxWithHeadlineHaunchType1.SelectedIndex == 0)
			{
				this.buttonHaunchSize1.Enabled = false;
			}
			else
			{
				this.buttonHaunchSize1.Enabled = true;
			}
			if (this.comboBoxWithHeadlineHaunchType2.SelectedIndex == 0)
			{
				this.buttonHaunchSize2.Enabled = false;
				return;
			}
			this.buttonHaunchSize2.Enabled = true;
		}

		/// <summary>
		/// Copies the drop-down's values into the end-1 fields and then clears the reference, so
		/// the next click builds a fresh drop-down. The null check makes a repeated close harmless.
		/// </summary>
		public void OnHaunchSizeDropDown1Closed(object sender, EventArgs e)
		{
			if (this.haunchSizeDropDown1 != null)
			{
				this.Breadth1 = this.haunchSizeDropDown1.Breadth;
				this.Back1 = this.haunchSizeDropDown1.Back;
				this.HaunchLength1 = this.haunchSizeDropDown1.Length;
			}
			this.haunchSizeDropDown1 = null;
		}

		/// <summary>
		/// Same as the end-1 handler, for end 2.
		/// </summary>
		public void OnHaunchSizeDropDown2Closed(object sender, EventArgs e)
		{
			if (this.haunchSizeDropDown2 != null)
			{
				this.Breadth2 = this.haunchSizeDropDown2.Breadth;
				this.Back2 = this.haunchSizeDropDown2.Back;
				this.HaunchLength2 = this.haunchSizeDropDown2.Length;
			}
			this.haunchSizeDropDown2 = null;
		}

		public void SetIntervalFromTop(double intervalFromTop)
		{
			this.IntervalFromTop = intervalFromTop;
		}

		/// <summary>
		/// Rebuilds the floor list from floorHeightSetting. The list is left empty when there is no
		/// setting or no floors. The selection is not restored here.
		/// </summary>
		public void SetFloorComboBox()
		{
			this.flatComboBoxFL.Items.Clear();
			if (this.floorHeightSetting != null && this.floorHeightSetting.FloorCount > 0)
			{
				this.flatComboBoxFL.Items.AddRange(this.floorHeightSetting.GetNamesArray());
			}
		}

		/// <summary>
		/// Applies the given styles and sets oldCommandMode so the next UpdateParameters does not
		/// save them over the user's stored styles.
		/// </summary>
		public void SetHaunchStyleForOldCommand(ABeam.HaunchStyle style1, ABeam.HaunchStyle style2)
		{
			this.HaunchStyle1 = style1;
			this.HaunchStyle2 = style2;
			this.oldCommandMode = true;
		}

		/// <summary>
		/// Loads the floor list first, so that later floor selection has items to pick from.
		/// Position comes from the static positionBak rather than from Parameters. The final
		/// SetControlEnabled call derives the enabled state from all the loaded values together.
		/// </summary>
		public virtual void AcquireParameters()
		{
			this.SetFloorComboBox();
			this.Position = BeamCubeCreatePanel.positionBak;
			this.RadioType = Parameters.GetInt32("CmdPanel.General.BeamCubeCreatePanel.RadioType", 0);
			this.Breadth = Parameters.GetDouble("CmdPanel.General.BeamCubeCreatePanel.Breadth", 500.0);
			this.Back = Parameters.GetDouble("CmdPanel.General.BeamCubeCreatePanel.Back", 800.0);
			this.IntervalFromTop = Parameters.GetDouble("CmdPanel.General.BeamCubeCreatePanel.IntervalFromTop", 0.0);
			this.Breadth1 = Parameters.GetDouble("CmdPanel.General.BeamCubeCreatePanel.Breadth1", 800.0);
			this.Breadth2 = Parameters.GetDouble("CmdPanel.General.BeamCubeCreatePanel.Breadth2", 800.0);
			this.Back1 = Parameters.GetDouble("CmdPanel.General.BeamCubeCreatePanel.Back1", 1000.0);
			this.Back2 = Parameters.GetDouble("CmdPanel.General.BeamCubeCreatePanel.Back2", 1000.0);
			this.HaunchLength1 = Parameters.GetDouble("CmdPanel.General.BeamCubeCreatePanel.HaunchLength1", 1200.0);
			this.HaunchLength2 = Parameters.GetDouble("CmdPanel.General.BeamCubeCreatePanel.HaunchLength2", 1200.0);
			this.HaunchStyle1 = Parameters.GetEnum<ABeam.HaunchStyle>("CmdPanel.General.BeamCubeCreatePanel.HaunchStyle1", ABeam.HaunchStyle.NONE);
			this.HaunchStyle2 = Parameters.GetEnum<ABeam.HaunchStyle>("CmdPanel.General.BeamCubeCreatePanel.HaunchStyle2", ABeam.HaunchStyle.NONE);
			this.SetControlEnabled();
		}

		/// <summary>
		/// Position is kept only in the static positionBak, not in Parameters.
		/// </summary>
		public virtual void UpdateParameters()
		{
			BeamCubeCreatePanel.positionBak = this.Position;
			Parameters.set_Int32("CmdPanel.General.BeamCubeCreatePanel.RadioType", this.RadioType);
			Parameters.set_Double("CmdPanel.General.BeamCubeCreatePanel.Breadth", this.Breadth);
			Parameters.set_Double("CmdPanel.General.BeamCubeCreatePanel.Back", this.Back);
			Parameters.set_Double("CmdPanel.General.BeamCubeCreatePanel.IntervalFromTop", this.IntervalFromTop);
			Parameters.set_Double("CmdPanel.General.BeamCubeCreatePanel.Breadth1", this.Breadth1);
			Parameters.set_Double("CmdPanel.General.BeamCubeCreatePanel.Breadth2", this.Breadth2);
			Parameters.set_Double("CmdPanel.General.BeamCubeCreatePanel.Back1", this.Back1);
			Parameters.set_Double("CmdPanel.General.BeamCubeCreatePanel.Back2", this.Back2);
			Parameters.set_Double("CmdPanel.General.BeamCubeCreatePanel.HaunchLength1", this.HaunchLength1);
			Parameters.set_Double("CmdPanel.General.BeamCubeCreatePanel.HaunchLength2", this.HaunchLength2);
			// When oldCommandMode is set, the haunch styles are skipped. The flag is then cleared,
			// so it affects only this one save.
			if (!this.oldCommandMode)
			{
				Parameters.SetValue<ABeam.HaunchStyle>("CmdPanel.General.BeamCubeCreatePanel.HaunchStyle1", this.HaunchStyle1);
				Parameters.SetValue<ABeam.HaunchStyle>("CmdPanel.General.BeamCubeCreatePanel.HaunchStyle2", this.HaunchStyle2);
			}
			this.oldCommandMode = false;
		}

		/// <summary>
		/// Stores the base floor and selects the floor at the saved offset from it (default 1),
		/// using the SelectedFloorName fallbacks when that name is not in the list.
		/// </summary>
		public virtual void AcquireBaseFloor(string baseFloor)
		{
			this.baseFloor = baseFloor;
			this.SelectedFloorName = this.floorHeightSetting.GetFloorName(baseFloor, Parameters.GetInt32("BeamCreatePanel.OffsetBaseFloor", 1));
		}

		/// <summary>
		/// Returns the base floor unchanged from AcquireBaseFloor. The user's floor choice is kept
		/// only as an offset, through flatComboBoxFL_DropDownSelected.
		/// </summary>
		public virtual void UpdateBaseFloor(ref string baseFloor)
		{
			baseFloor = this.baseFloor;
		}

		/// <summary>
		/// Only breadth and depth join Enter-key focus movement, both in group 0.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.textBoxBreadth, 0);
			list.Add(this.textBoxBack, 0);
		}

		/// <summary>
		/// Enabled state is updated before subscribers are notified, so handlers see the new state.
		/// </summary>
		private void radioTypeComboBox_SelectedChanged(object sender, EventArgs e)
		{
			this.SetControlEnabled();
			EventHandler eventHandler = this.RadioChanged;
			if (eventHandler != null)
			{
				eventHandler(this, e);
			}
		}

		/// <summary>
		/// Saves the chosen floor as an offset from the base floor, so the next AcquireBaseFloor
		/// selects the same relative floor, whatever the base floor is.
		/// </summary>
		private void flatComboBoxFL_DropDownSelected(object sender, EventArgs e)
		{
			Parameters.set_Int32("BeamCreatePanel.OffsetBaseFloor", this.floorHeightSetting.GetOffset(this.baseFloor, this.SelectedFloorName));
		}

		private void comboBoxWithHeadlineHaunchType1_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.SetControlEnabled();
		}

		private void comboBoxWithHeadlineHaunchType2_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.SetControlEnabled();
		}

		/// <summary>
		/// The three alignment handlers keep exactly one button checked.
		/// </summary>
		private void buttonAlignmentLeft_Click(object sender, EventArgs e)
		{
			this.buttonAlignmentLeft.Checked = true;
			this.buttonAlignmentCenter.Checked = false;
			this.buttonAlignmentRight.Checked = false;
		}

		private void buttonAlignmentCenter_Click(object sender, EventArgs e)
		{
			this.buttonAlignmentLeft.Checked = false;
			this.buttonAlignmentCenter.Checked = true;
			this.buttonAlignmentRight.Checked = false;
		}

		private void buttonAlignmentRight_Click(object sender, EventArgs e)
		{
			this.buttonAlignmentLeft.Checked = false;
			this.buttonAlignmentCenter.Checked = false;
			this.buttonAlignmentRight.Checked = true;
		}

		/// <summary>
		/// Creates a new drop-down on each click and places it against the button's screen bounds.
		/// It is seeded with the end-1 values; the first SetEnabled argument is true only for
		/// drawing methods 1 and 4. Results come back through OnHaunchSizeDropDown1Closed.
		/// </summary>
		private void buttonHaunchSize1_Click(object sender, EventArgs e)
		{
			this.haunchSizeDropDown1 = new DropDownHaunchSize();
			this.haunchSizeDropDown1.DropDownClosed += new EventHandler(this.OnHaunchSizeDropDown1Closed);
			Rectangle bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(base.RectangleToScreen(this.buttonHaunchSize1.Bounds), this.haunchSizeDropDown1.Size);
			this.haunchSizeDropDown1.Bounds = bounds;
			this.haunchSizeDropDown1.Breadth = this.Breadth1;
			this.haunchSizeDropDown1.Back = this.Back1;
			this.haunchSizeDropDown1.Length = this.HaunchLength1;
			this.haunchSizeDropDown1.SetEnabled((this.RadioType == 1 || this.RadioType == 4) ? true : false, this.HaunchStyle1);
			this.haunchSizeDropDown1.Show(this);
		}

		/// <summary>
		/// Mirror of the end-1 handler, using the end-2 fields and style.
		/// </summary>
		private void buttonHaunchSize2_Click(object sender, EventArgs e)
		{
			this.haunchSizeDropDown2 = new DropDownHaunchSize();
			this.haunchSizeDropDown2.DropDownClosed += new EventHandler(this.OnHaunchSizeDropDown2Closed);
			Rectangle bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(base.RectangleToScreen(this.buttonHaunchSize2.Bounds), this.haunchSizeDropDown2.Size);
			this.haunchSizeDropDown2.Bounds = bounds;
			this.haunchSizeDropDown2.Breadth = this.Breadth2;
			this.haunchSizeDropDown2.Back = this.Back2;
			this.haunchSizeDropDown2.Length = this.HaunchLength2;
			this.haunchSizeDropDown2.SetEnabled((this.RadioType == 1 || this.RadioType == 4) ? true : false, this.HaunchStyle2);
			this.haunchSizeDropDown2.Show(this);
		}

		/// <summary>
		/// Only forwards to the base class; the panel has no resources of its own to release.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		private double haunchLength1;

		private double haunchLength2;

		private double back1;

		private double back2;

		private double breadth1;

		private double breadth2;

		/// <summary>
		/// Shared by all instances for the life of the process. It starts at 1 (centre) and is
		/// updated by UpdateParameters.
		/// </summary>
		private static int positionBak = 1;

        /// <summary>
        /// Set by SetHaunchStyleForOldCommand and cleared by the next UpdateParameters.
        /// </summary>
        private bool oldCommandMode;

		/// <summary>
		/// The base floor passed to AcquireBaseFloor, against which floor offsets are computed.
		/// </summary>
		private string baseFloor;

		/// <summary>
		/// Assigned from outside. The floor list, the floor-name fallback and the offset handling
		/// all read it.
		/// </summary>
		public FloorHeightSetting floorHeightSetting;

        public SettingsProvider documentSettings;

        private FlatButton buttonAlignmentRight;
        private FlatButton buttonAlignmentCenter;
        private FlatButton buttonAlignmentLeft;
        private FlatButton buttonHaunchSize1;
        private FlatButton buttonHaunchSize2;
        private TextBoxWithHeadline textBoxBreadth;
        private TextBoxWithHeadline textBoxHaunchLength2;
        private TextBoxWithHeadline textBoxHaunchLength1;
        private TextBoxWithHeadline textBoxBack;
        private TextBoxWithHeadline textBoxBack1;
        private TextBoxWithHeadline textBoxBack2;
        private TextBoxWithHeadline textBoxIntervalFromTop;
        private HelpIcon helpIcon2;
        private FlatComboBox flatComboBoxFL;
        private FlatComboBox radioTypeComboBox;
        private Label label2;
        private ComboBoxWithHeadline comboBoxWithHeadlineHaunchType1;
        private ComboBoxWithHeadline comboBoxWithHeadlineHaunchType2;
        /// <summary>
        /// These are non-null only while the matching drop-down is open.
        /// </summary>
        private DropDownHaunchSize haunchSizeDropDown1;
        private DropDownHaunchSize haunchSizeDropDown2;
    }
}
