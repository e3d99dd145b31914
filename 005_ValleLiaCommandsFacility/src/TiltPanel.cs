/*
 * A tilt-editing options panel for facility routing commands that lets the user pick one of three
 * modes (slope value, explicit start/end heights, or a tilt-edit dialog) and holds the inputs for
 * each. The constructor builds the child controls, fills the slope list, floor lists and
 * height-reference list, and hides the edit mode unless the command key is "Pipe". The host
 * restores saved values with AcquireParameters and writes them back with UpdateParameters; each
 * setting is stored under a key ending with the command key, so every command keeps its own
 * values. Every mode or checkbox change runs SetControlEnable, which enables only the inputs of
 * the active mode, and most changes are passed on to the host through public events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Commands;
using ValleLia.Math;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using Message = System.Windows.Forms.Message;
using RadioButton = System.Windows.Forms.RadioButton;
using Rectangle = System.Drawing.Rectangle;


namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// Child panel hosted by a command; reads and writes its state through properties and raises
	/// events so the host can react to mode, height and reverse actions.
	/// </summary>
	public class TiltPanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel, IMoveFocusByEnterKey
	{
		/// <summary>
		/// Floor table used to fill both floor lists and to turn a selected floor name into a
		/// level; may be null, and every reader checks for that.
		/// </summary>
		private FloorHeightSetting floorSetting;
		/// <summary>
		/// Per-document settings; only the grade base floor name is stored here, while the other
		/// values go to the application-wide Parameters store.
		/// </summary>
		private SettingsProvider documentSettings;
		public enum CommandType
		{
			Pipe,
			Duct,
			Electric
		}

		private RadioButton radioButtonGrade;
		private RadioButton radioButtonHeight;
		private FlatComboBox flatComboBoxHeight;
		private ComboBoxWithUnit comboBoxWithUnitGrade;
		private TextBoxWithUnit textBoxWithUnitHeight1;
		private TextBoxWithUnit textBoxWithUnitHeight2;
		private Label label1;
		private FlatComboBox flatComboBoxBaseFloor;
		private FlatButton flatButtonReverseTilt;
		private FlatComboBox flatComboBoxGradeBaseFloor;
		private TextBoxWithUnit textBoxWithUnitGradeHeight;
		private CheckBox checkBoxGradeHeight;
		private RadioButton radioButtonTlitEdit;
		private FlatButton flatButtonTiltEdit;
		private CheckBox checkBoxSleeveExpand;
		private ValleLia.Forms.Controls.HelpIcon sleeveExpandHelpIcon;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Suffix added to every stored setting key; "Pipe" also turns the edit mode on.
		/// </summary>
		private string commandKey;

		public TiltPanel(FloorHeightSetting floorSetting, SettingsProvider documentsettings, string key)
		{
			// The flag stays false if any step throws, so the finally block can dispose the
			// half-built control instead of leaving its child controls undisposed.
			bool constructed = false;
			try
			{
				this.InitializeComponent();
				global::ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				this.floorSetting = floorSetting;
				this.documentSettings = documentsettings;
				this.Text = "編集方法";
				this.radioButtonGrade.Text = "勾配値";
				this.comboBoxWithUnitGrade.ValueType = ValleLia.Forms.Controls.ValueType.None;
				// Slope presets are optional; with no "Slope" list the grade box starts empty and
				// only takes text set later, such as the saved grade.
				ValueList valueList = global::ValleLia.Application.ValueLists["Slope"];
				bool hasSlopes = valueList != null;
				if (hasSlopes)
				{
					this.comboBoxWithUnitGrade.Items.AddRange(valueList.GetValueArray());
				}
				// Floor lists are filled here, before AcquireParameters selects a saved floor by
				// name, so that name can be found.
				this.SetFloorComboBox();
				// Items are added in a fixed order, and HeightType stores the selected position,
				// so inserting or reordering entries changes what saved HeightType values mean;
				// the second entry is a separator.
				string item = "自動";
				this.flatComboBoxHeight.Items.Add(item);
				string item2 = "<Separator>";
				this.flatComboBoxHeight.Items.Add(item2);
				string item3 = "天端";
				this.flatComboBoxHeight.Items.Add(item3);
				string item4 = "中心";
				this.flatComboBoxHeight.Items.Add(item4);
				string item5 = "下端";
				this.flatComboBoxHeight.Items.Add(item5);
				string item6 = "天端(保温含む)";
				this.flatComboBoxHeight.Items.Add(item6);
				string item7 = "下端(保温含む)";
				this.flatComboBoxHeight.Items.Add(item7);
				this.commandKey = key;
				// Any key other than "Pipe" hides the edit radio button and its dialog button;
				// VisibleRadioButtonTlitEdit lets the host check this.
				bool notPipe = key != "Pipe";
				if (notPipe)
				{
					this.radioButtonTlitEdit.Visible = false;
					this.flatButtonTiltEdit.Visible = false;
				}
				// GC.KeepAlive keeps this instance reachable until this point; the same call ends
				// most members of the class.
				GC.KeepAlive(this);
				constructed = true;
			}
			finally
			{
				bool failed = !constructed;
				if (failed)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Creates the child controls, applies their layout and text from the resources, and wires
		/// each change or click handler; layout is suspended until all children are added.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(TiltPanel));
			this.radioButtonGrade = new RadioButton();
			this.radioButtonHeight = new RadioButton();
			this.label1 = new Label();
			this.flatComboBoxBaseFloor = new FlatComboBox();
			this.textBoxWithUnitHeight2 = new TextBoxWithUnit();
			this.textBoxWithUnitHeight1 = new TextBoxWithUnit();
			this.comboBoxWithUnitGrade = new ComboBoxWithUnit();
			this.flatComboBoxHeight = new FlatComboBox();
			this.flatButtonReverseTilt = new FlatButton();
			this.flatComboBoxGradeBaseFloor = new FlatComboBox();
			this.textBoxWithUnitGradeHeight = new TextBoxWithUnit();
			this.checkBoxGradeHeight = new CheckBox();
			this.radioButtonTlitEdit = new RadioButton();
			this.flatButtonTiltEdit = new FlatButton();
			this.checkBoxSleeveExpand = new CheckBox();
			this.sleeveExpandHelpIcon = new ValleLia.Forms.Controls.HelpIcon();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.radioButtonGrade, "radioButtonGrade");
			this.radioButtonGrade.Name = "radioButtonGrade";
			this.radioButtonGrade.TabStop = true;
			this.radioButtonGrade.UseVisualStyleBackColor = true;
			this.radioButtonGrade.CheckedChanged += new EventHandler(RadioButtonGrade_CheckedChanged);
			componentResourceManager.ApplyResources(this.radioButtonHeight, "radioButtonHeight");
			this.radioButtonHeight.Name = "radioButtonHeight";
			this.radioButtonHeight.TabStop = true;
			this.radioButtonHeight.UseVisualStyleBackColor = true;
			this.radioButtonHeight.CheckedChanged += new EventHandler(RadioButtonHeight_CheckedChanged);
			componentResourceManager.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			componentResourceManager.ApplyResources(this.flatComboBoxBaseFloor, "flatComboBoxBaseFloor");
			this.flatComboBoxBaseFloor.ItemImageKeyArray = new string[0];
			this.flatComboBoxBaseFloor.ItemWidth = 60;
			this.flatComboBoxBaseFloor.Name = "flatComboBoxBaseFloor";
			this.flatComboBoxBaseFloor.SelectedChanged += new EventHandler(FlatComboBoxBaseFloor_SelectedChanged);
			this.textBoxWithUnitHeight2.BoxOnly = true;
			componentResourceManager.ApplyResources(this.textBoxWithUnitHeight2, "textBoxWithUnitHeight2");
			this.textBoxWithUnitHeight2.Name = "textBoxWithUnitHeight2";
			this.textBoxWithUnitHeight2.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.textBoxWithUnitHeight2.TextChanged += new EventHandler(TextBoxWithUnitHeight2_TextChanged);
			this.textBoxWithUnitHeight1.BoxOnly = true;
			componentResourceManager.ApplyResources(this.textBoxWithUnitHeight1, "textBoxWithUnitHeight1");
			this.textBoxWithUnitHeight1.Name = "textBoxWithUnitHeight1";
			this.textBoxWithUnitHeight1.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.textBoxWithUnitHeight1.TextChanged += new EventHandler(TextBoxWithUnitHeight1_TextChanged);
			this.comboBoxWithUnitGrade.BoxOnly = true;
			componentResourceManager.ApplyResources(this.comboBoxWithUnitGrade, "comboBoxWithUnitGrade");
			this.comboBoxWithUnitGrade.Name = "comboBoxWithUnitGrade";
			this.comboBoxWithUnitGrade.Style = ValueBoxStyle.DropDownList;
			this.comboBoxWithUnitGrade.TextChanged += new EventHandler(ComboBoxWithUnitGrade_TextChanged);
			this.flatComboBoxHeight.DropDownStyle = FlatComboBox.DropDownStyleFlags.Combo;
			componentResourceManager.ApplyResources(this.flatComboBoxHeight, "flatComboBoxHeight");
			this.flatComboBoxHeight.ItemImageKeyArray = new string[0];
			this.flatComboBoxHeight.ItemWidth = 60;
			this.flatComboBoxHeight.Name = "flatComboBoxHeight";
			this.flatComboBoxHeight.Selected = 0;
			this.flatComboBoxHeight.ShowCheckMarginFlag = false;
			this.flatComboBoxHeight.ButtonClick += new EventHandler(FlatComboBox1_ButtonClick);
			componentResourceManager.ApplyResources(this.flatButtonReverseTilt, "flatButtonReverseTilt");
			this.flatButtonReverseTilt.FlatStyle = false;
			this.flatButtonReverseTilt.Name = "flatButtonReverseTilt";
			this.flatButtonReverseTilt.ButtonClick += new EventHandler(FlatButtonReverseTilt_ButtonClick);
			componentResourceManager.ApplyResources(this.flatComboBoxGradeBaseFloor, "flatComboBoxGradeBaseFloor");
			this.flatComboBoxGradeBaseFloor.ItemImageKeyArray = new string[0];
			this.flatComboBoxGradeBaseFloor.ItemWidth = 60;
			this.flatComboBoxGradeBaseFloor.Name = "flatComboBoxGradeBaseFloor";
			this.flatComboBoxGradeBaseFloor.SelectedChanged += new EventHandler(FlatComboBoxGradeBaseFloor_SelectedChanged);
			this.textBoxWithUnitGradeHeight.BoxOnly = true;
			componentResourceManager.ApplyResources(this.textBoxWithUnitGradeHeight, "textBoxWithUnitGradeHeight");
			this.textBoxWithUnitGradeHeight.Name = "textBoxWithUnitGradeHeight";
			this.textBoxWithUnitGradeHeight.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			componentResourceManager.ApplyResources(this.checkBoxGradeHeight, "checkBoxGradeHeight");
			this.checkBoxGradeHeight.Name = "checkBoxGradeHeight";
			this.checkBoxGradeHeight.UseVisualStyleBackColor = true;
			this.checkBoxGradeHeight.CheckedChanged += new EventHandler(CheckBoxGradeHeight_CheckedChanged);
			componentResourceManager.ApplyResources(this.radioButtonTlitEdit, "radioButtonTlitEdit");
			this.radioButtonTlitEdit.Name = "radioButtonTlitEdit";
			this.radioButtonTlitEdit.TabStop = true;
			this.radioButtonTlitEdit.UseVisualStyleBackColor = true;
			this.radioButtonTlitEdit.CheckedChanged += new EventHandler(RadioButtonTlitEdit_CheckedChanged);
			componentResourceManager.ApplyResources(this.flatButtonTiltEdit, "flatButtonTiltEdit");
			this.flatButtonTiltEdit.FlatStyle = false;
			this.flatButtonTiltEdit.Name = "flatButtonTiltEdit";
			this.flatButtonTiltEdit.TextHorizontalAlignment = FlatButton.TextAlignment.Far;
			this.flatButtonTiltEdit.TextVerticalAlignment = FlatButton.TextAlignment.Far;
			this.flatButtonTiltEdit.ButtonClick += new EventHandler(FlatButtonTiltEdit_ButtonClick);
			componentResourceManager.ApplyResources(this.checkBoxSleeveExpand, "checkBoxSleeveExpand");
			this.checkBoxSleeveExpand.Name = "checkBoxSleeveExpand";
			this.checkBoxSleeveExpand.UseVisualStyleBackColor = true;
			this.checkBoxSleeveExpand.CheckedChanged += new EventHandler(CheckBoxSleeveExpand_CheckedChanged);
			componentResourceManager.ApplyResources(this.sleeveExpandHelpIcon, "sleeveExpandHelpIcon");
			this.sleeveExpandHelpIcon.Name = "sleeveExpandHelpIcon";
			this.sleeveExpandHelpIcon.PageName = "MoveSleeveWithRoute";
			componentResourceManager.ApplyResources(this, "$this");
			base.AutoScaleMode = AutoScaleMode.Dpi;
			base.Controls.Add(this.sleeveExpandHelpIcon);
			base.Controls.Add(this.checkBoxSleeveExpand);
			base.Controls.Add(this.flatButtonTiltEdit);
			base.Controls.Add(this.radioButtonTlitEdit);
			base.Controls.Add(this.checkBoxGradeHeight);
			base.Controls.Add(this.textBoxWithUnitGradeHeight);
			base.Controls.Add(this.flatComboBoxGradeBaseFloor);
			base.Controls.Add(this.flatButtonReverseTilt);
			base.Controls.Add(this.flatComboBoxBaseFloor);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.textBoxWithUnitHeight2);
			base.Controls.Add(this.textBoxWithUnitHeight1);
			base.Controls.Add(this.comboBoxWithUnitGrade);
			base.Controls.Add(this.flatComboBoxHeight);
			base.Controls.Add(this.radioButtonHeight);
			base.Controls.Add(this.radioButtonGrade);
			this.Name = "TiltPanel";
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// Position selected in the height-reference list, stored as an integer and restored in
		/// AcquireParameters.
		/// </summary>
		public int HeightType
		{
			get
			{
				int selected = this.flatComboBoxHeight.Selected;
				GC.KeepAlive(this);
				return selected;
			}
			set
			{
				this.flatComboBoxHeight.Selected = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Setting any one of the three mode properties to true checks its radio button and clears
		/// the other two, so at most one mode is active when set this way.
		/// </summary>
		public bool GradeMode
		{
			get
			{
				bool @checked = this.radioButtonGrade.Checked;
				GC.KeepAlive(this);
				return @checked;
			}
			// The I1 attribute marshals the bool as one byte; the same attribute appears on the
			// other bool setters.
			[param: MarshalAs(UnmanagedType.I1)]
			set
			{
				this.radioButtonGrade.Checked = value;
				this.radioButtonHeight.Checked = !value;
				this.radioButtonTlitEdit.Checked = !value;
				GC.KeepAlive(this);
			}
		}

		public bool HeightMode
		{
			get
			{
				bool @checked = this.radioButtonHeight.Checked;
				GC.KeepAlive(this);
				return @checked;
			}
			[param: MarshalAs(UnmanagedType.I1)]
			set
			{
				this.radioButtonGrade.Checked = !value;
				this.radioButtonHeight.Checked = value;
				this.radioButtonTlitEdit.Checked = !value;
				GC.KeepAlive(this);
			}
		}

		public bool EditMode
		{
			get
			{
				bool @checked = this.radioButtonTlitEdit.Checked;
				GC.KeepAlive(this);
				return @checked;
			}
			[param: MarshalAs(UnmanagedType.I1)]
			set
			{
				this.radioButtonGrade.Checked = !value;
				this.radioButtonHeight.Checked = !value;
				this.radioButtonTlitEdit.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// When checked, grade and edit modes also use a fixed height on a chosen base floor
		/// (GradeHeight and GradeBaseFloorNo).
		/// </summary>
		public bool GradeHeightMode
		{
			get
			{
				bool @checked = this.checkBoxGradeHeight.Checked;
				GC.KeepAlive(this);
				return @checked;
			}
			[param: MarshalAs(UnmanagedType.I1)]
			set
			{
				this.checkBoxGradeHeight.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public double GradeHeight
		{
			get
			{
				double valueDouble = this.textBoxWithUnitGradeHeight.ValueDouble;
				GC.KeepAlive(this);
				return valueDouble;
			}
			set
			{
				this.textBoxWithUnitGradeHeight.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Level of the floor chosen in the grade base-floor list.
		/// </summary>
		public double GradeFloorLevel
		{
			get
			{
				double result = 0.0;
				// The selection must be a real index in the list, and a floor table must exist,
				// before the name is looked up.
				bool validFloor = this.floorSetting != null && this.flatComboBoxGradeBaseFloor.Selected >= 0 && this.flatComboBoxGradeBaseFloor.Selected < this.flatComboBoxGradeBaseFloor.Items.Count;
				if (validFloor)
				{
					// GetFloorLevel writes the level into result and returns -1 when the name is
					// unknown.
					int floorIndex = this.floorSetting.GetFloorLevel(this.flatComboBoxGradeBaseFloor.Items[this.flatComboBoxGradeBaseFloor.Selected].ToString(), ref result);
					bool found = floorIndex != -1;
					if (found)
					{
						GC.KeepAlive(this);
						return result;
					}
				}
				// 0.0 is returned for a missing table, a bad selection or an unknown name, which
				// looks the same as a floor whose level really is 0.
				return 0.0;
			}
		}

		public double Height1
		{
			get
			{
				double valueDouble = this.textBoxWithUnitHeight1.ValueDouble;
				GC.KeepAlive(this);
				return valueDouble;
			}
			set
			{
				this.textBoxWithUnitHeight1.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		public double Height2
		{
			get
			{
				double valueDouble = this.textBoxWithUnitHeight2.ValueDouble;
				GC.KeepAlive(this);
				return valueDouble;
			}
			set
			{
				this.textBoxWithUnitHeight2.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Same lookup as GradeFloorLevel, but for the base floor used in height mode.
		/// </summary>
		public double FloorLevel
		{
			get
			{
				double result = 0.0;
				bool validFloor = this.floorSetting != null && this.flatComboBoxBaseFloor.Selected >= 0 && this.flatComboBoxBaseFloor.Selected < this.flatComboBoxBaseFloor.Items.Count;
				if (validFloor)
				{
					int floorIndex = this.floorSetting.GetFloorLevel(this.flatComboBoxBaseFloor.Items[this.flatComboBoxBaseFloor.Selected].ToString(), ref result);
					bool found = floorIndex != -1;
					if (found)
					{
						GC.KeepAlive(this);
						return result;
					}
				}
				return 0.0;
			}
		}

		/// <summary>
		/// The getter parses whatever text is in the grade box with StringConvert.Calculate, while
		/// the setter writes a number through ValueDouble, so reading back may not give the exact
		/// value that was set.
		/// </summary>
		public double Grade
		{
			get
			{
				double result = StringConvert.Calculate(this.comboBoxWithUnitGrade.Text);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.comboBoxWithUnitGrade.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		public string GradeText
		{
			get
			{
				string text = this.comboBoxWithUnitGrade.Text;
				GC.KeepAlive(this);
				return text;
			}
			set
			{
				this.comboBoxWithUnitGrade.Text = value;
				GC.KeepAlive(this);
			}
		}

		public FloorHeightSetting FloorSetting
		{
			get
			{
				return this.floorSetting;
			}
		}

		public int BaseFloorNo
		{
			get
			{
				int selected = this.flatComboBoxBaseFloor.Selected;
				GC.KeepAlive(this);
				return selected;
			}
			set
			{
				this.flatComboBoxBaseFloor.Selected = value;
				GC.KeepAlive(this);
			}
		}

		public int GradeBaseFloorNo
		{
			get
			{
				int selected = this.flatComboBoxGradeBaseFloor.Selected;
				GC.KeepAlive(this);
				return selected;
			}
			set
			{
				this.flatComboBoxGradeBaseFloor.Selected = value;
				GC.KeepAlive(this);
			}
		}

		public bool IsSleeveExpand
		{
			get
			{
				bool @checked = this.checkBoxSleeveExpand.Checked;
				GC.KeepAlive(this);
				return @checked;
			}
			[param: MarshalAs(UnmanagedType.I1)]
			set
			{
				this.checkBoxSleeveExpand.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool VisibleRadioButtonTlitEdit
		{
			get
			{
				bool visible = this.radioButtonTlitEdit.Visible;
				GC.KeepAlive(this);
				return visible;
			}
		}

		/// <summary>
		/// Enables only the inputs of the active mode; it runs on every mode, grade text or
		/// grade-height checkbox change.
		/// </summary>
		protected void SetControlEnable()
		{
			this.comboBoxWithUnitGrade.Enabled = this.GradeMode;
			this.checkBoxGradeHeight.Enabled = (this.GradeMode || this.EditMode);
			// The grade height box and its floor list need both grade or edit mode and a checked
			// grade-height box; for example, edit mode with the box unchecked leaves both
			// disabled.
			this.textBoxWithUnitGradeHeight.Enabled = ((this.GradeMode || this.EditMode) && this.checkBoxGradeHeight.Checked);
			this.flatComboBoxGradeBaseFloor.Enabled = ((this.GradeMode || this.EditMode) && this.checkBoxGradeHeight.Checked);
			// Reversing is offered in edit mode, or in grade mode when the grade is not zero; a
			// grade that evaluates to 0 has no direction to reverse.
			bool canReverse = (this.GradeMode && this.Grade != 0.0) || this.EditMode;
			if (canReverse)
			{
				this.flatButtonReverseTilt.Enabled = true;
			}
			else
			{
				this.flatButtonReverseTilt.Enabled = false;
			}
			this.flatComboBoxHeight.Enabled = this.HeightMode;
			this.textBoxWithUnitHeight1.Enabled = this.HeightMode;
			this.textBoxWithUnitHeight2.Enabled = this.HeightMode;
			this.label1.Enabled = this.HeightMode;
			this.flatComboBoxBaseFloor.Enabled = this.HeightMode;
			this.flatButtonTiltEdit.Enabled = this.EditMode;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Refills both floor lists with the same names and selects the current floor in each.
		/// </summary>
		protected void SetFloorComboBox()
		{
			this.flatComboBoxBaseFloor.Items.Clear();
			this.flatComboBoxGradeBaseFloor.Items.Clear();
			bool hasFloors = this.floorSetting != null && this.floorSetting.FloorCount > 0;
			if (hasFloors)
			{
				this.flatComboBoxBaseFloor.Items.AddRange(this.floorSetting.GetNamesArray());
				this.flatComboBoxGradeBaseFloor.Items.AddRange(this.floorSetting.GetNamesArray());
				int currentFloorNo = this.floorSetting.CurrentFloorNo;
				bool hasCurrent = currentFloorNo >= 0;
				if (hasCurrent)
				{
					// The index counts back from the end of the list: with 5 floors and current
					// floor number 1, the selected index is 5 - 1 - 1 = 3.
					this.flatComboBoxBaseFloor.Selected = this.floorSetting.FloorCount - currentFloorNo - 1;
					this.flatComboBoxGradeBaseFloor.Selected = this.floorSetting.FloorCount - currentFloorNo - 1;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Restores the saved state; call it after construction, since it relies on the floor lists
		/// being filled.
		/// </summary>
		public virtual void AcquireParameters()
		{
			// Only GradeMode and HeightMode are stored, so the mode is chosen in priority order:
			// grade if its flag is set (the default), else height if set, else edit.
			bool gradeMode = global::ValleLia.Application.Parameters.GetBoolean("CmdPanel.Facility.TiltPanel.GradeMode" + this.commandKey, true);
			if (gradeMode)
			{
				this.GradeMode = true;
			}
			else
			{
				bool heightMode = global::ValleLia.Application.Parameters.GetBoolean("CmdPanel.Facility.TiltPanel.HeightMode" + this.commandKey, false);
				if (heightMode)
				{
					this.HeightMode = true;
				}
				else
				{
					this.EditMode = true;
				}
			}
			this.GradeText = global::ValleLia.Application.Parameters.GetString("CmdPanel.Facility.TiltPanel.Grade" + this.commandKey, "1/100");
			this.GradeHeightMode = global::ValleLia.Application.Parameters.GetBoolean("CmdPanel.Facility.TiltPanel.CheckGradeHeight" + this.commandKey, false);
			this.GradeHeight = global::ValleLia.Application.Parameters.GetDouble("CmdPanel.Facility.TiltPanel.GradeHeight" + this.commandKey, 0.0);
			// Saved heights with an absolute value of 1,000,000 or more are reset to 0; the same
			// limit is applied to Height1 and Height2 below.
			bool gradeHeightTooLarge = System.Math.Abs(this.GradeHeight) >= 1000000.0;
			if (gradeHeightTooLarge)
			{
				this.GradeHeight = 0.0;
			}
			// The grade base floor is stored by name in the document settings; a name not in the
			// list leaves no selection, which starts the fallbacks below.
			this.flatComboBoxGradeBaseFloor.SelectedText = this.documentSettings.GetString("CmdPanel.GradeBaseFloorName" + this.commandKey, string.Empty);
			bool noGradeFloor = this.flatComboBoxGradeBaseFloor.Selected < 0;
			if (noGradeFloor)
			{
				bool hasFloorSetting = this.floorSetting != null;
				if (hasFloorSetting)
				{
					// Falls back first to the current floor name, and only when there is no floor
					// table at all to the first item.
					this.flatComboBoxGradeBaseFloor.SelectedText = this.floorSetting.CurrentFloorName;
				}
				else
				{
					bool hasFloorItems = this.flatComboBoxGradeBaseFloor.Items.Count > 0;
					if (hasFloorItems)
					{
						this.flatComboBoxGradeBaseFloor.Selected = 0;
					}
				}
			}
			this.Height1 = global::ValleLia.Application.Parameters.GetDouble("CmdPanel.Facility.TiltPanel.Height1" + this.commandKey, 0.0);
			bool height1TooLarge = System.Math.Abs(this.Height1) >= 1000000.0;
			if (height1TooLarge)
			{
				this.Height1 = 0.0;
			}
			this.Height2 = global::ValleLia.Application.Parameters.GetDouble("CmdPanel.Facility.TiltPanel.Height2" + this.commandKey, 0.0);
			bool height2TooLarge = System.Math.Abs(this.Height2) >= 1000000.0;
			if (height2TooLarge)
			{
				this.Height2 = 0.0;
			}
			this.HeightType = global::ValleLia.Application.Parameters.GetInt32("CmdPanel.Facility.TiltPanel.HeightType" + this.commandKey, 0);
			this.IsSleeveExpand = global::ValleLia.Application.Parameters.GetBoolean("StaticSettings.Facility.IsSleeveExpand" + this.commandKey, false);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes back what AcquireParameters reads, using the same keys; EditMode is not written
		/// and comes back as grade and height both false.
		/// </summary>
		public virtual void UpdateParameters()
		{
			global::ValleLia.Application.Parameters.set_Boolean("CmdPanel.Facility.TiltPanel.GradeMode" + this.commandKey, this.GradeMode);
			global::ValleLia.Application.Parameters.set_Boolean("CmdPanel.Facility.TiltPanel.HeightMode" + this.commandKey, this.HeightMode);
			global::ValleLia.Application.Parameters.set_String("CmdPanel.Facility.TiltPanel.Grade" + this.commandKey, this.GradeText);
			global::ValleLia.Application.Parameters.set_Boolean("CmdPanel.Facility.TiltPanel.CheckGradeHeight" + this.commandKey, this.GradeHeightMode);
			global::ValleLia.Application.Parameters.set_Double("CmdPanel.Facility.TiltPanel.GradeHeight" + this.commandKey, this.GradeHeight);
			this.documentSettings.set_String("CmdPanel.GradeBaseFloorName" + this.commandKey, this.flatComboBoxGradeBaseFloor.SelectedText);
			global::ValleLia.Application.Parameters.set_Double("CmdPanel.Facility.TiltPanel.Height1" + this.commandKey, this.Height1);
			global::ValleLia.Application.Parameters.set_Double("CmdPanel.Facility.TiltPanel.Height2" + this.commandKey, this.Height2);
			global::ValleLia.Application.Parameters.set_Int32("CmdPanel.Facility.TiltPanel.HeightType" + this.commandKey, this.HeightType);
			global::ValleLia.Application.Parameters.set_Boolean("StaticSettings.Facility.IsSleeveExpand" + this.commandKey, this.IsSleeveExpand);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Selects a base floor by name; used with UpdateBaseFloor so the host can carry the floor
		/// between panels.
		/// </summary>
		public virtual void AcquireBaseFloor(string baseFloor)
		{
			this.flatComboBoxBaseFloor.SelectedItem = baseFloor;
			GC.KeepAlive(this);
		}

		public virtual void UpdateBaseFloor(ref string baseFloor)
		{
			baseFloor = this.flatComboBoxBaseFloor.SelectedItem;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Registers the two height boxes in group 0, so Enter moves focus between them.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.textBoxWithUnitHeight1, 0);
			list.Add(this.textBoxWithUnitHeight2, 0);
			GC.KeepAlive(this);
		}

		public event EventHandler RadioButton_CheckedChanged;
		/// <summary>
		/// Each raise method copies the delegate to a local before the null check, so a handler
		/// removed in between cannot cause a null call.
		/// </summary>
		protected void raise_RadioButton_CheckedChanged(object value0, EventArgs value1)
		{
			EventHandler radioButton_CheckedChanged = this.RadioButton_CheckedChanged;
			if (radioButton_CheckedChanged != null)
			{
				radioButton_CheckedChanged(value0, value1);
			}
		}

		public event EventHandler Enter;
		protected void raise_Enter(object value0, EventArgs value1)
		{
			EventHandler enter = this.Enter;
			if (enter != null)
			{
				enter(value0, value1);
			}
		}

		public event EventHandler SelectedOnlyChanged;
		protected void raise_SelectedOnlyChanged(object value0, EventArgs value1)
		{
			EventHandler selectedOnlyChanged = this.SelectedOnlyChanged;
			if (selectedOnlyChanged != null)
			{
				selectedOnlyChanged(value0, value1);
			}
		}

		public event EventHandler ReverseButton_Clicked;
		protected void raise_ReverseButton_Clicked(object value0, EventArgs value1)
		{
			EventHandler reverseButton_Clicked = this.ReverseButton_Clicked;
			if (reverseButton_Clicked != null)
			{
				reverseButton_Clicked(value0, value1);
			}
		}

		public event EventHandler Height_TextChanged;
		protected void raise_Height_TextChanged(object value0, EventArgs value1)
		{
			EventHandler height_TextChanged = this.Height_TextChanged;
			if (height_TextChanged != null)
			{
				height_TextChanged(value0, value1);
			}
		}

		public void OnReverseClicked()
		{
			this.raise_ReverseButton_Clicked(this, null);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Enter pressed while the grade box has focus raises this panel's Enter event; the key
			// is still passed to the base class afterwards.
			bool enterInGrade = keyData == Keys.Return && this.ContainsFocus && this.comboBoxWithUnitGrade.Focused;
			if (enterInGrade)
			{
				this.raise_Enter(this, null);
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void RadioButtonGrade_CheckedChanged(object sender, EventArgs e)
		{
			this.SetControlEnable();
			this.raise_RadioButton_CheckedChanged(this, e);
		}

		private void RadioButtonHeight_CheckedChanged(object sender, EventArgs e)
		{
			this.SetControlEnable();
			this.raise_RadioButton_CheckedChanged(this, e);
		}

		private void RadioButtonTlitEdit_CheckedChanged(object sender, EventArgs e)
		{
			this.SetControlEnable();
			this.raise_RadioButton_CheckedChanged(this, e);
		}

		/// <summary>
		/// Clicking the height-reference list button switches the panel to height mode.
		/// </summary>
		private void FlatComboBox1_ButtonClick(object sender, EventArgs e)
		{
			this.HeightMode = true;
			this.SetControlEnable();
		}

		private void FlatComboBoxBaseFloor_SelectedChanged(object sender, EventArgs e)
		{
			// The two floor lists mirror each other; copying only when the text differs stops each
			// change handler from triggering the other without end.
			bool differs = this.flatComboBoxGradeBaseFloor.SelectedText != this.flatComboBoxBaseFloor.SelectedText;
			if (differs)
			{
				this.flatComboBoxGradeBaseFloor.SelectedText = this.flatComboBoxBaseFloor.SelectedText;
			}
			GC.KeepAlive(this);
		}

		private void FlatComboBoxGradeBaseFloor_SelectedChanged(object sender, EventArgs e)
		{
			bool differs = this.flatComboBoxBaseFloor.SelectedText != this.flatComboBoxGradeBaseFloor.SelectedText;
			if (differs)
			{
				this.flatComboBoxBaseFloor.SelectedText = this.flatComboBoxGradeBaseFloor.SelectedText;
			}
			GC.KeepAlive(this);
		}

		private void OnEnter(object sender, EventArgs e)
		{
			this.raise_Enter(this, e);
		}

		private void TextBoxWithUnitHeight1_TextChanged(object sender, EventArgs e)
		{
			this.raise_Height_TextChanged(this, e);
		}

		private void TextBoxWithUnitHeight2_TextChanged(object sender, EventArgs e)
		{
			this.raise_Height_TextChanged(this, e);
		}

		private void ComboBoxWithUnitGrade_TextChanged(object sender, EventArgs e)
		{
			this.SetControlEnable();
		}

		private void FlatButtonReverseTilt_ButtonClick(object sender, EventArgs e)
		{
			this.OnReverseClicked();
		}

		private void CheckBoxGradeHeight_CheckedChanged(object sender, EventArgs e)
		{
			this.SetControlEnable();
		}

		private void FlatButtonTiltEdit_ButtonClick(object sender, EventArgs e)
		{
			// Opens the tilt-edit dialog as a drop-down placed from the button's screen bounds,
			// shown modally with this panel as owner.
			TiltEditDialog tiltEditDialog = new TiltEditDialog();
			Size size = tiltEditDialog.Size;
			Rectangle bounds = this.flatButtonTiltEdit.Bounds;
			tiltEditDialog.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(base.RectangleToScreen(bounds), size);
			ValleLia.Application.ModalDialog.Show(tiltEditDialog, this);
		}

		/// <summary>
		/// The sleeve checkbox reuses the mode-change event, so the host handles it the same way as
		/// a mode switch.
		/// </summary>
		private void CheckBoxSleeveExpand_CheckedChanged(object sender, EventArgs e)
		{
			this.raise_RadioButton_CheckedChanged(this, e);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.I1)] [In] bool disposing)
		{
			if (disposing)
			{
				try
				{
					System.ComponentModel.IContainer container = this.components;
					bool hasComponents = container != null;
					if (hasComponents)
					{
						container.Dispose();
					}
					GC.KeepAlive(this);
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
