/*
 * Collects the height settings for a tilt edit. The height is either absolute, given as an offset
 * above a chosen base floor with a reference such as automatic, top, center or bottom, or relative
 * to the current height, and a sleeve-expand option is added. Two radio buttons pick the mode,
 * editing either text box switches the mode to match, and SetPanelEnabled disables the inputs of
 * the other mode. Changes raise Panel_Changed, and Return in a height box raises the panel's own
 * Enter event. Values persist in Parameters under keys prefixed with the command key, while the
 * base floor passes through AcquireBaseFloor and UpdateBaseFloor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Commands;
using ValleLia.Commands.Parts;
using ValleLia.Commands.Fabricate;
using ValleLia.Forms.Controls;
using ValleLia.Entities.Facility;

using static ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using Message = System.Windows.Forms.Message;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Facility {
	public class Tilt45Panel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel {
		private FlatComboBox flatComboBoxBaseFloor;
		private TextBoxWithUnit textBoxWithUnitHeight;
		private RadioButton radioButtonHeight;
		private RadioButton radioButtonRelative;
		private TextBoxWithUnit textBoxWithUnitRelativeHeight;
		private FlatComboBox flatComboBoxHeight;
		private CheckBox checkBoxSleeveExpand;
		private HelpIcon sleeveExpandHelpIcon;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Floor names and levels. When this is null, the base floor list stays empty and Height
		/// works on the raw text value.
		/// </summary>
		FloorHeightSetting floorSetting;
		SettingsProvider documentSettings;
		string commandKey;
		public Tilt45Panel(FloorHeightSetting floorSetting, SettingsProvider documentsettings,string key)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.Text = "編集方法";
			this.floorSetting = floorSetting;
			this.documentSettings = documentsettings;
			SetFloorComboBox();
			// HeightBase stores the selected index into this list, so saved values depend on the
			// order of these entries.
			string[] itemArray = new string[] {
				"自動",
				"<Separator>",
				"天端",
				"中心",
				"下端",
				"天端(保温含む)",
				"下端(保温含む)"};
			flatComboBoxHeight.Items.AddRange(itemArray);
			commandKey = key;
		}

		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The try/finally makes sure base disposal still runs if disposing the designer
			// components throws.
			if( disposing )
			{
				try
				{
					if (this.components != null)
					{
						this.components.Dispose();
					}
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else
			{
				base.Dispose( disposing );
			}
		}
		#region コンポーネント デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Tilt45Panel));
			this.radioButtonHeight = new System.Windows.Forms.RadioButton();
			this.radioButtonRelative = new System.Windows.Forms.RadioButton();
			this.flatComboBoxBaseFloor = new ValleLia.Forms.Controls.FlatComboBox();
			this.textBoxWithUnitHeight = new ValleLia.Forms.Controls.TextBoxWithUnit();
			this.textBoxWithUnitRelativeHeight = new ValleLia.Forms.Controls.TextBoxWithUnit();
			this.flatComboBoxHeight = new ValleLia.Forms.Controls.FlatComboBox();
			this.checkBoxSleeveExpand = new System.Windows.Forms.CheckBox();
			this.sleeveExpandHelpIcon = new ValleLia.Forms.Controls.HelpIcon();
			this.SuspendLayout();
			// 
			// radioButtonHeight
			// 
			resources.ApplyResources(this.radioButtonHeight, "radioButtonHeight");
			this.radioButtonHeight.Name = "radioButtonHeight";
			this.radioButtonHeight.TabStop = true;
			this.radioButtonHeight.UseVisualStyleBackColor = true;
			this.radioButtonHeight.CheckedChanged += new System.EventHandler(this.radioButtonHeight_CheckedChanged);
			// 
			// radioButtonRelative
			// 
			resources.ApplyResources(this.radioButtonRelative, "radioButtonRelative");
			this.radioButtonRelative.Name = "radioButtonRelative";
			this.radioButtonRelative.TabStop = true;
			this.radioButtonRelative.UseVisualStyleBackColor = true;
			this.radioButtonRelative.CheckedChanged += new System.EventHandler(this.radioButtonRelative_CheckedChanged);
			// 
			// flatComboBoxBaseFloor
			// 
			resources.ApplyResources(this.flatComboBoxBaseFloor, "flatComboBoxBaseFloor");
			this.flatComboBoxBaseFloor.ItemImageKeyArray = new string[0];
			this.flatComboBoxBaseFloor.ItemWidth = 60;
			this.flatComboBoxBaseFloor.Name = "flatComboBoxBaseFloor";
			this.flatComboBoxBaseFloor.SelectedChanged += new System.EventHandler(this.flatComboBoxBaseFloor_SelectedChanged);
			this.flatComboBoxBaseFloor.ButtonClick += new System.EventHandler(this.flatComboBoxBaseFloor_ButtonClick);
			// 
			// textBoxWithUnitHeight
			// 
			this.textBoxWithUnitHeight.BoxOnly = true;
			resources.ApplyResources(this.textBoxWithUnitHeight, "textBoxWithUnitHeight");
			this.textBoxWithUnitHeight.Name = "textBoxWithUnitHeight";
			this.textBoxWithUnitHeight.ValueType = ValleLia.Forms.Controls.ValueType.DOUBLE;
			this.textBoxWithUnitHeight.TextChanged += new System.EventHandler(this.textBoxWithUnitHeight_TextChanged);
			// 
			// textBoxWithUnitRelativeHeight
			// 
			this.textBoxWithUnitRelativeHeight.BoxOnly = true;
			resources.ApplyResources(this.textBoxWithUnitRelativeHeight, "textBoxWithUnitRelativeHeight");
			this.textBoxWithUnitRelativeHeight.Name = "textBoxWithUnitRelativeHeight";
			this.textBoxWithUnitRelativeHeight.ValueType = ValleLia.Forms.Controls.ValueType.DOUBLE;
			this.textBoxWithUnitRelativeHeight.TextChanged += new System.EventHandler(this.textBoxWithUnitRelativeHeight_TextChanged);
			// 
			// flatComboBoxHeight
			// 
			this.flatComboBoxHeight.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.Floating;
			resources.ApplyResources(this.flatComboBoxHeight, "flatComboBoxHeight");
			this.flatComboBoxHeight.ItemImageKeyArray = new string[0];
			this.flatComboBoxHeight.ItemWidth = 60;
			this.flatComboBoxHeight.Name = "flatComboBoxHeight";
			this.flatComboBoxHeight.ShowCheckMarginFlag = false;
			this.flatComboBoxHeight.SelectedChanged += new System.EventHandler(this.flatComboBoxHeight_SelectedChanged);
			this.flatComboBoxHeight.ButtonClick += new System.EventHandler(this.flatComboBoxHeight_ButtonClick);
			// 
			// checkBoxSleeveExpand
			// 
			resources.ApplyResources(this.checkBoxSleeveExpand, "checkBoxSleeveExpand");
			this.checkBoxSleeveExpand.Name = "checkBoxSleeveExpand";
			this.checkBoxSleeveExpand.UseVisualStyleBackColor = true;
			this.checkBoxSleeveExpand.CheckedChanged += new System.EventHandler(this.CheckBoxSleeveExpand_CheckedChanged);
			// 
			// sleeveExpandHelpIcon
			// 
			resources.ApplyResources(this.sleeveExpandHelpIcon, "sleeveExpandHelpIcon");
			this.sleeveExpandHelpIcon.Name = "sleeveExpandHelpIcon";
			this.sleeveExpandHelpIcon.PageName = "MoveSleeveWithRoute";
			// 
			// Tilt45Panel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.sleeveExpandHelpIcon);
			this.Controls.Add(this.checkBoxSleeveExpand);
			this.Controls.Add(this.textBoxWithUnitRelativeHeight);
			this.Controls.Add(this.radioButtonRelative);
			this.Controls.Add(this.flatComboBoxBaseFloor);
			this.Controls.Add(this.textBoxWithUnitHeight);
			this.Controls.Add(this.flatComboBoxHeight);
			this.Controls.Add(this.radioButtonHeight);
			this.Name = "Tilt45Panel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		public double RelativeHeight {
			get {
				return this.RelativeHeightOfText;
			}
		}
		public double RelativeHeightOfText {
			get {
				return this.textBoxWithUnitRelativeHeight.ValueDouble;
			}
			set {
				this.textBoxWithUnitRelativeHeight.ValueDouble = value;
			}
		}
		/// <summary>
		/// Both radio buttons are written explicitly. Each CheckedChanged then calls
		/// SetPanelEnabled and raises Panel_Changed, so one assignment can raise Panel_Changed more
		/// than once.
		/// </summary>
		public bool RelativeMode { 
			get {
				return this.radioButtonRelative.Checked;
			}
			set {
				this.radioButtonRelative.Checked =value;
				this.radioButtonHeight.Checked = !value;
			}
		}
		public int HeightBase {
			get {
				return this.flatComboBoxHeight.Selected;
			}
			set {
				this.flatComboBoxHeight.Selected = value;
			}
		}
		/// <summary>
		/// In absolute mode the text box holds an offset above the selected base floor. For
		/// example, with a base floor at level 3000 and 500 in the box, the getter returns 3500.
		/// With no floor settings or no selection, the offset is returned as it is.
		/// </summary>
		public double Height {
			get {
				double startLevel = 0.0;
				if(this.floorSetting != null && this.flatComboBoxBaseFloor.Selected != -1){
					this.floorSetting.GetFloorLevel(this.flatComboBoxBaseFloor.Items[this.flatComboBoxBaseFloor.Selected], ref startLevel);
				}
				return this.textBoxWithUnitHeight.ValueDouble + startLevel;
			}
			set {
				string nearestBaseFloor = "";
				double reviceHeight = 0.0;
				// GetReviceHeight splits the absolute value into the nearest base floor name and
				// the remaining offset. A negative result puts the whole value into the box and
				// leaves the floor selection unchanged.
				if (this.floorSetting != null && this.floorSetting.GetReviceHeight(value, ref nearestBaseFloor, ref reviceHeight) >= 0) {
					this.textBoxWithUnitHeight.ValueDouble = reviceHeight;
					this.flatComboBoxBaseFloor.Selected = this.flatComboBoxBaseFloor.Items.IndexOf(nearestBaseFloor);;
				}else{
					this.textBoxWithUnitHeight.ValueDouble = value;
				}
			}
		}
		/// <summary>
		/// When nothing is selected, the first floor name stands in, and an empty list gives an
		/// empty string.
		/// </summary>
		public string BaseFloorName {
			get {
				if (this.flatComboBoxBaseFloor.Selected != -1)
				{
					return this.flatComboBoxBaseFloor.Items[this.flatComboBoxBaseFloor.Selected];
				}
				else
				{
					if (this.flatComboBoxBaseFloor.Items.Count > 0)
					{
						return this.flatComboBoxBaseFloor.Items[0];
					}
					else
					{
						return "";
					}
				}
			}
		}
		public int BaseFloorNo {
			get {
				return this.flatComboBoxBaseFloor.Selected;
			}
			set {
				this.flatComboBoxBaseFloor.Selected = value;
			}
		}
		public double HeightValue {
			get {
				return this.textBoxWithUnitHeight.ValueDouble;
			} 
			set {
				this.textBoxWithUnitHeight.ValueDouble = value;
			}
		}

		public FloorHeightSetting FloorSetting {
			get {
				return this.floorSetting;
			}
		}

		public bool IsSleeveExpand {
			get {
				return this.checkBoxSleeveExpand.Checked;
			}
			set {
				this.checkBoxSleeveExpand.Checked = value;
			}
		}
		/// <summary>
		/// Rebuilds the base floor list from floorSetting and preselects the current floor. It
		/// leaves the list empty when there are no settings or no floors.
		/// </summary>
		protected void SetFloorComboBox()
		{
			int upperFloor;
			this.flatComboBoxBaseFloor.Items.Clear();
			if (this.floorSetting != null && this.floorSetting.FloorCount > 0)
			{
				this.flatComboBoxBaseFloor.Items.AddRange(this.floorSetting.GetNamesArray());
				upperFloor = this.floorSetting.CurrentFloorNo;
				if (upperFloor >= 0)
				{
					// The list runs opposite to floor numbers, so the number is mirrored into an
					// index. With 5 floors and current floor 1, item 5 - 1 - 1 = 3 is selected. A
					// negative current floor leaves nothing selected.
					upperFloor = this.floorSetting.FloorCount - upperFloor - 1;
					this.flatComboBoxBaseFloor.Selected = upperFloor;
				}
			}
		}
		/// <summary>
		/// Only the inputs of the checked mode stay enabled. Both radio handlers call this, so it
		/// follows every mode switch.
		/// </summary>
		protected void SetPanelEnabled()
		{
			this.flatComboBoxHeight.Enabled = this.radioButtonHeight.Checked;
			this.textBoxWithUnitHeight.Enabled = this.radioButtonHeight.Checked;
			this.flatComboBoxBaseFloor.Enabled = this.radioButtonHeight.Checked;
			this.textBoxWithUnitRelativeHeight.Enabled = this.radioButtonRelative.Checked;
		}
		/// <summary>
		/// Lets outside code raise the panel's Enter event, just as pressing Return in a height box
		/// does.
		/// </summary>
		public void RiseEnterEvent()
		{
			Enter?.Invoke(this, null);
		}

		#region ICommandChildPanel メンバ

		/// <summary>
		/// The text values are loaded before RelativeMode because their TextChanged handlers switch
		/// the mode. Loading the mode last lets the stored mode win. A loaded height of magnitude
		/// 1,000,000 or more is reset to 0.
		/// </summary>
		public virtual void AcquireParameters()
		{
			string key;
			key = this.commandKey + "CmdPanel.Facility.Tilt45Panel.HeightBase";
			this.HeightBase = Parameters.GetInt32(key, 0);
			key = this.commandKey + "CmdPanel.Facility.Tilt45Panel.Height";
			this.textBoxWithUnitHeight.ValueDouble = Parameters.GetDouble(key);
			if(System.Math.Abs(this.textBoxWithUnitHeight.ValueDouble) >= 1000000){
				this.textBoxWithUnitHeight.ValueDouble = 0.0;
			}

			key = this.commandKey + "CmdPanel.Facility.Tilt45Panel.RelativeHeightOfText";
			this.RelativeHeightOfText = Parameters.GetDouble(key);
			if (System.Math.Abs(this.RelativeHeightOfText) >= 1000000)
			{
				this.RelativeHeightOfText = 0.0;
			}

			key = this.commandKey + "CmdPanel.Facility.Tilt45Panel.RelativeMode";
			this.RelativeMode = Parameters.GetBoolean(key);
			// This setting uses a StaticSettings key instead of the panel's CmdPanel keys, though
			// it still starts with the command key.
			key = this.commandKey + "StaticSettings.Facility.IsSleeveExpand";
			this.IsSleeveExpand = Parameters.GetBoolean(key, false);
		}

		public virtual void UpdateParameters()
		{
			string key;
			key = this.commandKey + "CmdPanel.Facility.Tilt45Panel.RelativeMode";
			Parameters.SetBoolean(key, this.RelativeMode);
			key = this.commandKey + "CmdPanel.Facility.Tilt45Panel.HeightBase";
			Parameters.SetInt32(key, this.HeightBase);
			key = this.commandKey + "CmdPanel.Facility.Tilt45Panel.Height";
			// The raw offset from the text box is stored, not Height, so the base floor level is
			// not folded into the saved value.
			Parameters.SetDouble(key, this.textBoxWithUnitHeight.ValueDouble);
			key = this.commandKey + "CmdPanel.Facility.Tilt45Panel.RelativeHeightOfText";
			Parameters.SetDouble(key, this.RelativeHeightOfText);
			key = this.commandKey + "StaticSettings.Facility.IsSleeveExpand";
			Parameters.SetBoolean(key, this.IsSleeveExpand);
		}

		public virtual void AcquireBaseFloor(string baseFloor)
		{
			this.flatComboBoxBaseFloor.SelectedItem = baseFloor;
		}

		/// <summary>
		/// Writes the selected floor name back through the ref parameter.
		/// </summary>
		public virtual void UpdateBaseFloor(ref string baseFloor)
		{
			baseFloor = this.flatComboBoxBaseFloor.SelectedItem;
		}
		#endregion

		public event EventHandler Panel_Changed;
		/// <summary>
		/// Hides Control.Enter, so only subscribers holding a Tilt45Panel reference receive this
		/// event.
		/// </summary>
		public new event EventHandler Enter;

		/// <summary>
		/// Return raises Enter only when one of the two height text boxes has focus, and the key is
		/// still passed on to the base handler.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == System.Windows.Forms.Keys.Return)
			{
				if (this.ContainsFocus)
				{
					if (this.textBoxWithUnitRelativeHeight.Focused || this.textBoxWithUnitHeight.Focused)
					{
						Enter?.Invoke(this, null);
					}
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}
		private void flatComboBoxBaseFloor_SelectedChanged(object sender, EventArgs e)
		{
			Panel_Changed?.Invoke(this, e);
		}
		private void flatComboBoxHeight_ButtonClick(object sender, EventArgs e)
		{
			this.RelativeMode = false;
			Panel_Changed?.Invoke(this, e);
		}
		private void textBoxWithUnitHeight_TextChanged(object sender, EventArgs e)
		{
			// Typing in the absolute height box switches to absolute mode before listeners hear of
			// the change.
			this.RelativeMode = false;
			Panel_Changed?.Invoke(this, e);
		}
		private void textBoxWithUnitRelativeHeight_TextChanged(object sender, EventArgs e)
		{
			// Typing in the relative height box switches to relative mode before listeners hear of
			// the change.
			this.RelativeMode = true;
			Panel_Changed?.Invoke(this, e);
		}

		private void flatComboBoxBaseFloor_ButtonClick(object sender, EventArgs e)
		{
			this.RelativeMode = false;
			Panel_Changed?.Invoke(this, e);
		}
		private void flatComboBox1_ButtonClick(object sender, EventArgs e)
		{
			this.RelativeMode = true;
			Panel_Changed?.Invoke(this, e);
		}
		private void textBoxWithUnitHeight_Click(object sender, EventArgs e)
		{
			this.RelativeMode = false;
			Panel_Changed?.Invoke(this, e);
		}
		private void textBoxWithUnitRelativeHeight_Click(object sender, EventArgs e)
		{
			this.RelativeMode = true;
			Panel_Changed?.Invoke(this, e);
		}

		private void radioButtonHeight_CheckedChanged(object sender, EventArgs e)
		{
			this.SetPanelEnabled();
			Panel_Changed?.Invoke(this, e);
		}

		private void radioButtonRelative_CheckedChanged(object sender, EventArgs e)
		{
			this.SetPanelEnabled();
			Panel_Changed?.Invoke(this, e);
		}

		private void OnEnter(object sender, EventArgs e)
		{
			Enter?.Invoke(this, e);
		}

		private void flatComboBoxHeight_SelectedChanged(object sender, EventArgs e)
		{
			Panel_Changed?.Invoke(this, e);
		}

		private void CheckBoxSleeveExpand_CheckedChanged(object sender, EventArgs e)
		{
			Panel_Changed?.Invoke(this, e);
		}
	}
}
